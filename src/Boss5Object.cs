/*
 * Runs a flying boss fight in two phases. Start builds position grids from the stage bounds and
 * then calls UpdateProc every frame; UpdateProc runs a state machine covering waiting, acting,
 * bubble capture and release, the death knockback, and revival. In the ACT state each behaviour is
 * one or more coroutines started by SetAct, and SetAct calls StopAct first so that
 * actCoroutineList only ever holds the current action. Each action ends by calling SetNextAct,
 * which picks the next action from the current action and the phase. Animation events that reach
 * ModelCtrlListener fire the shots, the beam and the summon signal, while the coroutines wait on
 * the shared flags isShotMot and isSummon. A death in the first phase leads to a revival into the
 * final phase; a death in the final phase ends the fight.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace LORNEREX {
/// <summary>
/// Adds the boss's own action coroutines, position tables and phase counter to the BossObject base,
/// and takes pause requests through IPausableObject.
/// </summary>
public class Boss5Object : BossObject, IPausableObject {
    /// <summary>
    /// Maximum HP given to the boss when Revival runs at the start of the final phase; set in the
    /// inspector, default 30.
    /// </summary>
    [SerializeField] int revivalHP = 30;

    // ボスの行動状態
    private enum ACT_STATE {
        /// <summary>
        /// StopAct sets NONE to mean no action is running; SetAct has no case for NONE or NUM, so
        /// setting either starts no coroutine.
        /// </summary>
        NONE = 0,   // 無し
        IDLE,       // 首振り
        MOVE_SHOT1, // 移動弾(1方向)
        MOVE_SHOT2, // 移動弾(3方向)
        SUMMON,     // 召喚
        MOVE,       // 移動

        /// <summary>
        /// GetNextAct uses BOUND_ATTACK only in the first phase, and uses MAGIC and ROT_MAGIC only
        /// in the final phase.
        /// </summary>
        BOUND_ATTACK,   // バウンド攻撃
        MAGIC,      // 魔法攻撃
        ROT_MAGIC,  // 回転魔法攻撃

        NUM,    // 行動状態数
    }
    /// <summary>
    /// Read by GetNextAct to choose the follow-up action, so it must still hold the action that
    /// just finished when SetNextAct is called.
    /// </summary>
    private ACT_STATE actState = ACT_STATE.IDLE;

    // ボスの行動段階
    private enum ACT_STEP {
        /// <summary>
        /// AddActStep stops at NUM-1, so the boss goes through BEGIN and then FINAL only once; a
        /// second death can't advance it, and the boss dies for good.
        /// </summary>
        BEGIN = 0,  // 第一段階
        FINAL,      // 最終段階
        NUM,        // 行動段階数
    }

    // バウンド攻撃関連
    [SerializeField] protected GameObject boundHitCollObj = null;

    // 魔法攻撃関連
    [SerializeField] BossMagicAttack magicAttack = null;    // 魔法攻撃
    /// <summary>
    /// Both colliders stay disabled except while UpdateRotMagicColl finds the spinning model near a
    /// 90 or 270 degree yaw.
    /// </summary>
    [SerializeField] Collider2D rotMagicAttackCollR = null; // 右当たり判定
    [SerializeField] Collider2D rotMagicAttackCollL = null; // 左当たり判定

    // 移動目標関連
    private enum MOVE_TARGET {
        LEFT_DOWN = 0,  // 左下
        LEFT_MIDDLE,    // 左中
        LEFT_UP,        // 左上

        CENTER_DOWN,    // 中下
        CENTER_MIDDLE,  // 中中
        CENTER_UP,      // 中上

        RIGHT_DOWN,     // 右下
        RIGHT_MIDDLE,   // 右中
        RIGHT_UP,       // 右上

        ROT_MAGIC_POS_UP,   // 回転魔法射出位置(上)
        ROT_MAGIC_POS_DOWN, // 回転魔法射出位置(下)

        NUM,    // 数

        /// <summary>
        /// These aliases are declared after NUM, so NUM stays 11 and moveTargetPos keeps 11 slots;
        /// each alias reuses an existing slot (IDLE and START are 4, SUMMON is 5, MAGIC_LEFT is 0,
        /// MAGIC_RIGHT is 6).
        /// </summary>
        IDLE    = CENTER_MIDDLE,    // 首振り
        START   = IDLE,             // 開始時の移動位置
        SUMMON  = CENTER_UP,        // 召喚時
        
		MAGIC_LEFT  = LEFT_DOWN,    // 魔法攻撃出現位置
		MAGIC_RIGHT = RIGHT_DOWN,   // 魔法攻撃出現位置
    }
    /// <summary>
    /// Filled once by InitMoveTarget; the action coroutines only read it.
    /// </summary>
    private Vector3[] moveTargetPos = new Vector3[(int)MOVE_TARGET.NUM];
    /// <summary>
    /// A waypoint list shared by the move and summon coroutines, cleared and refilled at the start
    /// of each one; only one of them runs at a time because SetAct stops the previous action first.
    /// </summary>
    private List<Vector3> moveTargetList = new List<Vector3>();

    // 召喚対象位置
    private enum SUMMON_TARGET {
        LEFT_DOWN = 0,  // 左下
        LEFT_MIDDLE,    // 左中
        LEFT_UP,        // 左上

        CENTER_DOWN,    // 中下
        CENTER_MIDDLE,  // 中中
        CENTER_UP,      // 中上

        RIGHT_DOWN,     // 右下
        RIGHT_MIDDLE,   // 右中
        RIGHT_UP,       // 右上
        
        POS_0,          // 召喚場所0
        POS_1,          // 召喚場所1
        POS_2,          // 召喚場所2
        POS_3,          // 召喚場所3

        NUM,            // 数
    }
    /// <summary>
    /// 13 slots; InitSummonTarget fills the nine grid slots from the move range and sets POS_0 to
    /// POS_3 as fixed coordinates, and only POS_0 to POS_3 are read by SummonActCoroutine.
    /// </summary>
    private Vector3[] summonPos = new Vector3[(int)SUMMON_TARGET.NUM];
    /// <summary>
    /// Rebuilt by each summon with four entries in spawn order; SummonActCoroutine creates them
    /// front to back and may stop early.
    /// </summary>
    private List<BossObject.SummonInfo> summonList = new List<BossObject.SummonInfo>();

    // 召喚時エフェクト生成位置
	Vector3 summonEffPos = new Vector3(0.0f, 1.0f, 2.0f);

    // 敵の最大数
    private const int SUMMON_NUM_MAX = 12;

    // 停止時間
    private const float tiredWait = 3.0f;
    /// <summary>
    /// tiredWait is the idle time after MAGIC; dizzyWait is the time spent grounded after
    /// BOUND_ATTACK and ROT_MAGIC.
    /// </summary>
    private const float dizzyWait = 4.0f;

    // 速度、サイズ関連
    const float size_x = 2.0f;
    /// <summary>
    /// size_x and size_y pull the move range in from the stage edges in InitMoveTarget.
    /// </summary>
    const float size_y = 6.0f;
    /// <summary>
    /// Seconds counted down in REVIVAL_WAIT before the boss starts acting again.
    /// </summary>
    const float revivalWaitTime = 1.0f;
    const float summonEnemyWait = 1.0f;

    /// <summary>
    /// Speed for the descent during ROT_MAGIC; DeadAct also uses it as the horizontal offset of the
    /// wall-hit effect.
    /// </summary>
    const float moveDownSpeed = 2.5f;
    /// <summary>
    /// Spin speeds are in degrees per frame, because Transform.Rotate gets them without
    /// Time.deltaTime: 1.5 at 60 fps is about 90 degrees per second.
    /// </summary>
    const float rotSpeedDown = 1.5f;

    /// <summary>
    /// The rise during ROT_MAGIC is faster than the descent, and its spin (rotSpeedUp) runs the
    /// other way.
    /// </summary>
    const float moveUpSpeed = 4.5f;
    const float rotSpeedUp = 3.0f;

    /// <summary>
    /// Threshold compared with GetTwistAroundAxis results when spinning; the bound attack also
    /// passes it to MovePosZ as the model's Z target.
    /// </summary>
    const float rotColl = 5.0f;

	/// <summary>
	/// Playback handles are kept so that StopAct, the beam event and RotMagicActCoroutine can stop
	/// the sounds later.
	/// </summary>
	CriAtomExPlayback beamChargeSE;
	CriAtomExPlayback beamShootSE;

    /// <summary>
    /// Created by UpdateRotMagicColl; UpdateProc moves them each frame to follow the boss's height
    /// while they are playing.
    /// </summary>
    EffectObject beamHitL = null;
    EffectObject beamHitR = null;

    // 行動段階の取得
    ACT_STEP GetActStep(){
        return actStep;
    }

    // 行動段階の加算
    bool AddActStep(){
        // Returns true and moves BEGIN to FINAL on the first call; returns false once FINAL is
        // reached, which tells DEAD_ACT to kill the boss instead of reviving it.
        if ((int)actStep >= (int)ACT_STEP.NUM-1){
            return false;
        }

        actStep++;
        return true;
    }

    // 行動段階の最終判定
    bool IsActStepEnd(){
        // True only in FINAL; DeadAct uses this to choose between the first-phase floor stop and
        // the final-phase return to centre.
        return ((int)actStep >= (int)ACT_STEP.NUM-1);
    }

    // 行動段階
    ACT_STEP actStep;

    // 3方向弾か
    bool is3Way = false;
	
	//-------------------------------------------------

	// コルーチンの一時停止
	private void OnDisable() {
		// Stops the coroutines but keeps them in actCoroutineList, so OnEnable can restart the
		// same enumerators, and each one continues from its last yield.
		PauseActCoroutine();
	}

	// コルーチンの再開
	private void OnEnable() {
		ResumeActCoroutine();
	}
	
	// コルーチンの停止
	private void PauseActCoroutine() {
        // Loops over a snapshot of the list; StopCoroutine leaves the list unchanged.
        foreach (IEnumerator co in actCoroutineList.ToArray()) {
			StopCoroutine(co);
		}
    }

	// コルーチンの再開
	private void ResumeActCoroutine() {
        foreach (IEnumerator co in actCoroutineList.ToArray()) {
			// StartCoroutine on an enumerator that is partly run resumes it where it stopped; it
			// doesn't start the action again.
			StartCoroutine(co);
		}
    }
	
	//-------------------------------------------------
	
    // 初期化
    void Start() {
        // Turns the spin colliders off and hides the bounce hitbox so that no attack hitbox is
        // active before the first action.
        UpdateRotMagicColl(false);

        if(boundHitCollObj){
            boundHitCollObj.SetActive(false);
        }
        
        // InitSummonTarget reads the moveRange values set here, so this call must come first.
        InitMoveTarget();   // 移動目標を設定
        InitSummonTarget(); // 召喚位置を設定

        Init();

        // 更新状態の開始
        this.UpdateAsObservable()
            .Subscribe(_ => UpdateProc())
            .AddTo(gameObject);
    }

	// 終了時の解放
	void OnDestroy() {
		// StopAct halts any running action coroutine and stops the beam and movement sounds before
		// the object goes away.
		ReturnModel();
		StopAct();
	}
	
    // モデルのアニメーションイベントリスナー(エディタ追記)
    protected override void ModelCtrlListener(AnimationEvent.ActionInfo info) {
        // The model's animation calls back here at set frames, so projectiles and summons come out
        // in sync with the motions that the coroutines triggered.
        switch (info._actionType) {
            case AnimationEvent.ACTION_TYPE.ATTACK1: {    // 移動弾
                if(IsEnableShot()){
                    // Aims from the emitting bone at the nearest player; a vector of length 0.1 or
                    // less (sqrMagnitude 0.01 or less) is too short to aim with, so it falls back
                    // to the facing direction.
                    Vector3 aimDir = PlayerManager.Instance.GetNearPlayerAimDir(info._transform.position);
                    if(aimDir.sqrMagnitude <= 0.01f){
                        aimDir = isLeft ? Vector3.left : Vector3.right;
                    }

                    // The shot manager may return null, and that bullet is then skipped; each
                    // bullet is set to pierce.
                    EnemyShotBotol shot = EnemyShotManager.Instance.ShotCreateBotol();
                    if (shot) {
                        shot.Init(hitCollObj, info._transform.position, aimDir, BULLET_KIND.ENEMY_BOTOL, null, 1.0f, 1.0f);
                        shot.SetPierceS(true);
                    }

                    if(is3Way){ 
                        shot = EnemyShotManager.Instance.ShotCreateBotol();
                        if (shot) {
                            // The extra bullets are the aim vector rotated 30 degrees each way
                            // around Z: aiming straight right gives directions at -30, 0 and +30
                            // degrees.
                            shot.Init(hitCollObj, info._transform.position, Quaternion.Euler(0,0,-30) * aimDir, BULLET_KIND.ENEMY_BOTOL, null, 1.0f, 1.0f);
                            shot.SetPierceS(true);
                        }

                        shot = EnemyShotManager.Instance.ShotCreateBotol();
                        if (shot) {
                            shot.Init(hitCollObj, info._transform.position, Quaternion.Euler(0,0,30) * aimDir, BULLET_KIND.ENEMY_BOTOL, null, 1.0f, 1.0f);
                            shot.SetPierceS(true);
                        }
                    }

                    // Clearing this lets ShotActCoroutine and the move coroutines, which wait on
                    // isShotMot, continue after a single-direction shot.
                    isShotMot = false;
                }

                break;
            }

            case AnimationEvent.ACTION_TYPE.ATTACK2: {  // ビーム
                if(IsEnableShot()){
                    if (magicAttack) {
                        // The local isLeft hides the field and is true when the boss is right of
                        // the stage centre; it is passed with both positions to the magic attack.
                        bool isLeft = (StageManager.Instance.GetCenterPos().x < transform.position.x);
                        magicAttack.AttackStart(transform.position, info._transform.position, isLeft);
                    }
                }

                // The charge sound started by MagicActCoroutine is stopped here even when
                // IsEnableShot is false.
                AudioManager.Instance.StopSE(beamChargeSE);

                break;
            }

            case AnimationEvent.ACTION_TYPE.ATTACK4: {  // 匍匐移動弾
                if(IsEnableShot()){
                    // The 3-way shot at turns in MOVE_SHOT2. It aims with GetNearPlayerDir rather
                    // than the aim variant, and it leaves isShotMot alone because
                    // Move3WayShotActCoroutine clears it after the motion.
                    Vector3 aimDir = PlayerManager.Instance.GetNearPlayerDir(info._transform.position);
                    if(aimDir.sqrMagnitude <= 0.01f){
                        aimDir = isLeft ? Vector3.left : Vector3.right;
                    }

                    EnemyShotBotol shot = EnemyShotManager.Instance.ShotCreateBotol();
                    if (shot) {
                        shot.Init(hitCollObj, info._transform.position, aimDir, BULLET_KIND.ENEMY_BOTOL, null, 1.0f, 1.0f);
                        shot.SetPierceS(true);
                    }

                    if(is3Way){ 
                        shot = EnemyShotManager.Instance.ShotCreateBotol();
                        if (shot) {
                            shot.Init(hitCollObj, info._transform.position, Quaternion.Euler(0,0,-30) * aimDir, BULLET_KIND.ENEMY_BOTOL, null, 1.0f, 1.0f);
                            shot.SetPierceS(true);
                        }

                        shot = EnemyShotManager.Instance.ShotCreateBotol();
                        if (shot) {
                            shot.Init(hitCollObj, info._transform.position, Quaternion.Euler(0,0,30) * aimDir, BULLET_KIND.ENEMY_BOTOL, null, 1.0f, 1.0f);
                            shot.SetPierceS(true);
                        }
                    }
                }

                break;
            }

            case AnimationEvent.ACTION_TYPE.ATTACK6: {  // 召喚
                if(IsEnableShot()){
                    // SummonActCoroutine waits on this flag before creating enemies; while
                    // IsEnableShot is false, the flag stays false and that coroutine keeps
                    // waiting.
                    isSummon = true;
                }

                break;
            }
        }

        return;
    }

    // 移動範囲設定
    void InitMoveTarget() {
        // Builds the waypoint grid from the stage bounds. With stageMinX 0, stageMaxX 50 and
        // stageMaxY 30, the range is x 2 to 48 and y 1 to 21, the centre is (25, 11), LEFT_UP is
        // (6, 16), CENTER_UP is (25, 16), and the spin points are (25, 3) and (25, 18).
        moveRangeLeft   = StageManager.Instance.stageMinX + size_x;
        moveRangeRight  = StageManager.Instance.stageMaxX - size_x;
        moveRangeBottom = 1.0f;
        moveRangeTop    = StageManager.Instance.stageMaxY - size_y - 3.0f;  // -3は仮

        float centerX = (moveRangeLeft + moveRangeRight) * 0.5f;
        float centerY = (moveRangeBottom + moveRangeTop) * 0.5f;
        moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN]     = new Vector3(moveRangeLeft    , moveRangeBottom);
        moveTargetPos[(int)MOVE_TARGET.LEFT_MIDDLE]   = new Vector3(moveRangeLeft + 4.0f  , centerY);
        moveTargetPos[(int)MOVE_TARGET.LEFT_UP]       = new Vector3(moveRangeLeft + 4.0f  , moveRangeTop - 5.0f);
        moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN]   = new Vector3(centerX          , moveRangeBottom);
        moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE] = new Vector3(centerX          , centerY);
        moveTargetPos[(int)MOVE_TARGET.CENTER_UP]     = new Vector3(centerX          , moveRangeTop - 5.0f);
        moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN]    = new Vector3(moveRangeRight   , moveRangeBottom);
        moveTargetPos[(int)MOVE_TARGET.RIGHT_MIDDLE]  = new Vector3(moveRangeRight - 4.0f , centerY);
        moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]      = new Vector3(moveRangeRight - 4.0f , moveRangeTop - 5.0f);
        moveTargetPos[(int)MOVE_TARGET.ROT_MAGIC_POS_DOWN] = new Vector3(centerX      , moveRangeBottom + 2.0f);
        moveTargetPos[(int)MOVE_TARGET.ROT_MAGIC_POS_UP] = new Vector3(centerX      , moveRangeTop - 3.0f);

        // The boss starts at CENTER_MIDDLE, set as a local position.
        transform.localPosition = moveTargetPos[(int)MOVE_TARGET.START];    // 開始時の位置
    }

    // 召喚位置設定
    void InitSummonTarget() {
        // Uses the same range as the move grid, but sits 4 units in from each side and 8 below the
        // top; with the numbers from the example above, LEFT_UP becomes (6, 13). POS_0 to POS_3
        // don't depend on the stage.
        float centerX = (moveRangeLeft + moveRangeRight) * 0.5f;
        float centerY = (moveRangeBottom + moveRangeTop) * 0.5f;
        summonPos[(int)SUMMON_TARGET.LEFT_DOWN]     = new Vector3(moveRangeLeft + 4.0f , moveRangeBottom);
        summonPos[(int)SUMMON_TARGET.LEFT_MIDDLE]   = new Vector3(moveRangeLeft + 4.0f , centerY);
        summonPos[(int)SUMMON_TARGET.LEFT_UP]       = new Vector3(moveRangeLeft + 4.0f , moveRangeTop - 8.0f);
        summonPos[(int)SUMMON_TARGET.CENTER_DOWN]   = new Vector3(centerX       , moveRangeBottom);
        summonPos[(int)SUMMON_TARGET.CENTER_MIDDLE] = new Vector3(centerX       , centerY);
        summonPos[(int)SUMMON_TARGET.CENTER_UP]     = new Vector3(centerX       , moveRangeTop - 8.0f);
        summonPos[(int)SUMMON_TARGET.RIGHT_DOWN]    = new Vector3(moveRangeRight - 4.0f , moveRangeBottom);
        summonPos[(int)SUMMON_TARGET.RIGHT_MIDDLE]  = new Vector3(moveRangeRight - 4.0f , centerY);
        summonPos[(int)SUMMON_TARGET.RIGHT_UP]      = new Vector3(moveRangeRight - 4.0f , moveRangeTop - 8.0f);
        summonPos[(int)SUMMON_TARGET.POS_0] = new Vector3(8.0f, 18.0f);
        summonPos[(int)SUMMON_TARGET.POS_1] = new Vector3(19f, 10f);
        summonPos[(int)SUMMON_TARGET.POS_2] = new Vector3(31f, 10f);
        summonPos[(int)SUMMON_TARGET.POS_3] = new Vector3(42.0f, 18.0f);
    }
	
    // 更新処理
    void UpdateProc() {
        // Unity's overloaded equality makes this true once the object is destroyed, and then the
        // frame is skipped; isPause is set through IPausableObject.
        if (this == null) { return; }   // Hack : どうしても消えていたので対処療法
        if (isPause) {return;}

        // Keeps the beam hit effects 2 units outside the left and right edges of the move range
        // and 2 above the boss, the same spot UpdateRotMagicColl spawns them at, so they follow
        // the boss up and down.
        if(beamHitL && beamHitL.IsPlay()){
            Vector3 pos = new Vector3(moveRangeLeft - 2.0f, transform.position.y + 2.0f);
            beamHitL.transform.position = pos;
        }
        
        if(beamHitR && beamHitR.IsPlay()){
            Vector3 pos = new Vector3(moveRangeRight + 2.0f, transform.position.y + 2.0f);
            beamHitR.transform.position = pos;
        }

        // The movement sound is cut whenever the stage leaves its GAME state.
        if(StageManager.Instance.GetState() != StageManager.FSM_STATE.GAME) {
            if(moveZSE.status == CriAtomExPlayback.Status.Playing) {
				AudioManager.Instance.StopSE(moveZSE);
            }
        }

        switch (GetState()) {
            // Once the entry motion ends, counts down waitTimer and then starts with IDLE as soon
            // as the players are ready; the body colliders and SetBossReady are applied every
            // frame until then.
            case STATE.ACT_WAIT: {  // 行動の初期化
                if (!IsMotionWait()) {
                    UpdateAuraEffect();

                    if (waitTimer > 0.0f) {
                        waitTimer -= Time.deltaTime;
                    } else {
                        if(PlayerManager.Instance.IsReady()){
                            SetAct(ACT_STATE.IDLE);
                            isHitMot = true;
                            SetState(STATE.ACT);
                        }
                    }

                    if (coll2dObj) { coll2dObj.SetActive(true); }
                    if (hitCollObj) { hitCollObj.SetActive(true); }

                    SetBossReady();  //　ボスバトル用
                }
                break;
            }
            case STATE.ACT: {   // 通常行動
                // While captured in a bubble, the transform is pinned to its parent's origin with
                // no scale or rotation, and ground and ceiling checks and motion parameters are
                // skipped.
                ActUpdateBase();

                if(isCapturedBubble){
                    transform.localPosition = Vector3.zero;
                    transform.localScale    = Vector3.one;
                    transform.localRotation = Quaternion.identity;

                    isGround = false;
                    isCeil   = false;
                }else{
                    isGround = IsGround();
                    isCeil   = IsCeil();
                
                    SetMotionParam();
                }

                break;
            }
            case STATE.CAPTURE: {   // バブル移行中
                // Called every frame in this state, so any action that starts is ended at once;
                // the state moves on only after the capture motion ends.
                StopAct();

                if (!IsMotionWait()) {
                    SetState(STATE.CAPTURE_WAIT);
                }
                break;
            }
            case STATE.RELEASE: {   // バブル解除
                // The release plays an angry motion at the level from GetAngryLv; RELEASE_WAIT
                // then resumes from IDLE.
                StopAct();

                if (!IsMotionWait()) {
                    modelCtrl.SetMotionState_Angry(GetAngryLv());
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY);
                    SetState(STATE.RELEASE_WAIT);
                }
                break;
            }
            case STATE.RELEASE_WAIT:    // バブル解除待ち
            {
                if (!IsMotionWait()) {
                    SetAct(ACT_STATE.IDLE);
                    SetState(STATE.ACT);
                }
                break;
            }
            case STATE.DEAD_ACT: {  // 死んだあと
                // StopAct runs every frame, so no action coroutine survives the knockback; DeadAct
                // moves the body until it reports that it has settled.
                StopAct();
                UpdateAuraEffect();
                SetSpeedDownRate();

                if (coll2dObj) { coll2dObj.SetActive(false); }
                if (hitCollObj) { hitCollObj.SetActive(false); }

                if (DeadAct()) {
                    // The first settled death advances to FINAL and starts the revival motion; a
                    // settled death in FINAL stops the music and plays the real death.
                    if (AddActStep()) {
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.FAKE_START);
                        SetState(STATE.REVIVAL);
                    }else{
                        AudioManager.Instance.StopBGM();
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);
                        SetState(STATE.DEAD);
                    }
                }
                break;
            }
            case STATE.DEAD: {  // 死体
                if (!IsMotionWait()) {
                    Dead();
                }
                break;
            }
            case STATE.REVIVAL: {   // 復活
                if (!IsMotionWait()) {
                    // Revival switches the state to REVIVAL_WAIT, so it runs once after the motion
                    // ends.
                    Revival();
                }
                break;
            }
            case STATE.REVIVAL_WAIT:    // 復活待ち
            {    
                // Waits revivalWaitTime after the motion, then forces the IDLE motion and starts
                // the final-phase cycle at IDLE.
                if (!IsMotionWait()) {
                    UpdateAuraEffect();

                    if (waitTimer > 0.0f) {
                        waitTimer -= Time.deltaTime;
                    } else {
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
                        SetAct(ACT_STATE.IDLE);
                        isHitMot = true;
                        SetState(STATE.ACT);
                    }

                    if (coll2dObj) { coll2dObj.SetActive(true); }
                    if (hitCollObj) { hitCollObj.SetActive(true); }
                }
                break;
            }
            default:
                break;
        }
    }
    
    // 死亡時移動
    protected override bool DeadAct() {
        // Knockback after a defeat. The body flies along deadDir and bounces off the stage walls,
        // floor and ceiling, and each wall hit plays a bounce motion, an effect and a sound. It
        // returns true once the body is placed: in the first phase on a floor hit after enough
        // bounces, and in the final phase when it is back near the centre.
        if (coll2dObj) { coll2dObj.SetActive(false); }
        if (hitCollObj) { hitCollObj.SetActive(false); }

        bool isReset = false;
{       // 壁１
        if (deadDir.x < 0.0f && transform.position.x < StageManager.Instance.stageMinX) {
            isReset = true;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
            transform.position = new Vector3(StageManager.Instance.stageMinX, transform.position.y, transform.position.z);
            // The whole component is set to plus or minus 1 rather than just flipped, so after
            // normalising, the travel angle can change; for example, deadDir (-3, 1) becomes (1,
            // 1), a 45 degree path.
            deadDir.x = 1.0f;
            Vector3 playEffPos = transform.position + Vector3.left * moveDownSpeed;
            EffectManager.Instance.Play(
                EffectManager.EFFECT_ID._019_ENEMY_COLLISION,
                EffectManager.PLAY_ID.PLAY_ID_1,
                playEffPos,
                Vector3.zero,
                Vector3.one
            );
            AudioManager.Instance.PlaySE("SE231", transform.position.x);
        } else if (deadDir.x > 0.0f && transform.position.x > StageManager.Instance.stageMaxX) {
            isReset = true;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
            transform.position = new Vector3(StageManager.Instance.stageMaxX, transform.position.y, transform.position.z);
            deadDir.x = -1.0f;
            Vector3 playEffPos = transform.position + Vector3.right * moveDownSpeed;
            EffectManager.Instance.Play(
                EffectManager.EFFECT_ID._019_ENEMY_COLLISION,
                EffectManager.PLAY_ID.PLAY_ID_1,
                playEffPos,
                Vector3.zero,
                Vector3.one
            );
            AudioManager.Instance.PlaySE("SE231", transform.position.x);
        }
        }
{       // 壁2

        // A floor hit is detected 1 unit above stageMinY, but the body is snapped to 3 above, so
        // it is already clear of the floor on the next frame.
        if (deadDir.y < 0.0f && transform.position.y < StageManager.Instance.stageMinY + 1.0f)
        {
            isReset = true;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
            transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMinY + 3.0f, transform.position.z);
            deadDir.y = 1.0f;

            Vector3 playEffPos = transform.position;

            EffectManager.Instance.Play(
                EffectManager.EFFECT_ID._019_ENEMY_COLLISION,
                EffectManager.PLAY_ID.PLAY_ID_1,
                playEffPos,
                Vector3.zero,
                Vector3.one
                );

            AudioManager.Instance.PlaySE("SE231", transform.position.x);

            // In the first phase, a floor hit after at least five counted bounces ends the
            // knockback. The speed is capped at distance divided by deltaTime, the speed that
            // would cover the gap in one frame: at 0.5 units and 1/60 s the cap is 30. Velocity is
            // zeroed and true is returned.
            if ((!IsActStepEnd()) && (deadBoundsCnt >= 5))  // NOTE : 上げるためにやってたので2回目削除
            {
                deadDir = deadPos - transform.position;
                float sqrDist = Vector3.Distance(deadPos, transform.position);
                deadActSpeed = ((deadActSpeed > (sqrDist / Time.deltaTime)) ? (sqrDist / Time.deltaTime) : deadActSpeed);
                rb.velocity = Vector2.zero;
                transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMinY + 3.0f, transform.position.z);
                return true;
            }
        }
        else if (deadDir.y > 0.0f && transform.position.y > StageManager.Instance.stageMaxY-1.0f)
        {
            isReset = true;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
            transform.position = new Vector3(transform.position.x, StageManager.Instance.stageMaxY - 1.0f, transform.position.z);
            deadDir.y = -1.0f;

            Vector3 playEffPos = transform.position + Vector3.up * 5.0f;

            EffectManager.Instance.Play(
                EffectManager.EFFECT_ID._019_ENEMY_COLLISION,
                EffectManager.PLAY_ID.PLAY_ID_1,
                playEffPos,
                Vector3.zero,
                Vector3.one
                );

            AudioManager.Instance.PlaySE("SE231", transform.position.x);
        }
        }

        // ついたか判定
        if (IsActStepEnd()) {
            // In the final phase, the body is steered to CENTER_MIDDLE once five bounces are
            // counted. sqrDist holds Vector3.Distance; the same one-frame speed cap applies, and
            // the knockback ends within 1 unit of the target.
            deadPos = moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE];
            if(deadBoundsCnt >= 5){ // NOTE : すぐつく場合があるので
                deadDir = deadPos - transform.position;
                float sqrDist = Vector3.Distance(deadPos, transform.position);
                deadActSpeed = ((deadActSpeed > (sqrDist / Time.deltaTime)) ? (sqrDist / Time.deltaTime) : deadActSpeed);
            
                if(sqrDist <= 1.0f) {
                    rb.velocity = Vector2.zero;
                    return true;
                }
            }
        }

        if(isReset){
            // Counts at most one bounce per call, even when a corner hit sets both an x and a y
            // wall in the same frame.
            deadBoundsCnt++;
        }
        
        if (rb) {
            // Velocity is the normalised deadDir times deadActSpeed; (1, -1) moves at about 0.707
            // of the speed along each axis.
            rb.velocity = deadDir.normalized * deadActSpeed;
        }

        return false;
    }
    
    // 復活
    void Revival() {
        // Sets the new maximum HP first, so ResetHP refills to revivalHP; the aura is then updated
        // to match.
        SetMaxHP(revivalHP);
        ResetHP();
        UpdateAuraEffect();

        waitTimer = revivalWaitTime;
        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.FAKE_END);
        SetState(STATE.REVIVAL_WAIT);
    }
	
    // モーションパラメータの設定
    protected override void SetMotionParam() {
        // The body is always reported as flying and not grounded; the HP rate is passed to the
        // model only when it changes.
        modelCtrl.SetMotionState_VelocityX(rb.velocity.x);
        modelCtrl.SetMotionState_VelocityY(rb.velocity.y);
        modelCtrl.SetMotionState_Ground(false);
        modelCtrl.SetMotionState_Flying(true);

        float setHpRate = GetHPRate();
        if (motionHpRate != setHpRate) {
            motionHpRate = setHpRate;
            modelCtrl.SetMotionState_HP(motionHpRate);
        }
    }

    // 次の行動設定
    private ACT_STATE GetNextAct() {
        // First phase: IDLE, MOVE_SHOT1, BOUND_ATTACK, then back to MOVE_SHOT1, repeating. Final
        // phase: IDLE, MOVE_SHOT2, SUMMON, MAGIC, ROT_MAGIC, then the default returns IDLE. With
        // 12 or more enemies alive, MOVE_SHOT2 goes straight to MAGIC and skips SUMMON.
        ACT_STEP step = GetActStep();
        if (step != ACT_STEP.FINAL) {
            // 開始行動
            switch(actState) {
                case ACT_STATE.IDLE: {
                    return ACT_STATE.MOVE_SHOT1;
                }
                case ACT_STATE.MOVE_SHOT1: {
                    return ACT_STATE.BOUND_ATTACK;
                }
                case ACT_STATE.BOUND_ATTACK:{
                    return ACT_STATE.MOVE_SHOT1;
                }
            }

            return ACT_STATE.IDLE;
        }

        // 最終行動
        switch(actState) {
            case ACT_STATE.IDLE: {
                return ACT_STATE.MOVE_SHOT2;
            }
            case ACT_STATE.MOVE_SHOT2: {
                if(EnemyManager.Instance.GetEnemyNum() >= SUMMON_NUM_MAX) {
                    return ACT_STATE.MAGIC;
                }else{
                return ACT_STATE.SUMMON;
                }

            }
            case ACT_STATE.SUMMON: {
                return ACT_STATE.MAGIC;
            }
            case ACT_STATE.MAGIC: {
                return ACT_STATE.ROT_MAGIC;
            }
        }

        return ACT_STATE.IDLE;
    }

    // 行動状態の設定(NextAct)
    void SetNextAct() {
        // Called as the last step of each action coroutine. SetAct's StopAct stops every coroutine
        // in the list, including a ShotActCoroutine running beside the move that called this.
        SetAct(GetNextAct());
    }

    void StopAct() {
        // Resets everything an action can leave behind: the spin on modelParent, all registered
        // coroutines, the shot, summon, tired and dizzy flags, the bounce hitbox and the attack
        // sounds. Runs on each SetAct, every frame in CAPTURE, RELEASE and DEAD_ACT, and on
        // destroy.
        actState = ACT_STATE.NONE;

        // 回転魔法攻撃用
        modelParent.localRotation = Quaternion.identity;    // 回転状態の解除
        modelParent.localScale    = Vector3.one;

        // 行動用のコルーチンを全て停止
        foreach (IEnumerator method in actCoroutineList) {
            // Iterating the list directly works here because StopCoroutine doesn't change it;
            // Clear then drops every enumerator, so OnEnable has nothing to resume.
            StopCoroutine(method);
        }
        actCoroutineList.Clear();

        isShotMot = false;

        // The body colliders are turned back on unless the boss is inside a bubble, which undoes
        // the bound attack's changes to them.
        if(!isCapturedBubble){
            if (coll2dObj) { coll2dObj.SetActive(true); }
            if (hitCollObj) { hitCollObj.SetActive(true); }
        }else{
            if (coll2dObj) { coll2dObj.SetActive(false); }
            if (hitCollObj) { hitCollObj.SetActive(false); }
        }

        if(boundHitCollObj){ // 念のため
            boundHitCollObj.SetActive(false);
        }

        isTired  = false;
        isDizzy  = false;
        isSummon = false;
        isShotMot = false;

        AudioManager.Instance.StopSE(beamChargeSE);
        AudioManager.Instance.StopSE(beamShootSE);
		AudioManager.Instance.StopSE(moveZSE);
    }

    // 行動状態の設定
    void SetAct(ACT_STATE _actState) {
        // Stopping first means two actions never run at once, and the IDLE trigger puts the model
        // in a neutral motion before the new coroutines set their own.
        StopAct();  // 停止してから実行

        actState = _actState;
        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);

        switch (actState) {
            case ACT_STATE.IDLE: {  // 首振り
                AddActCoroutine(IdleActCoroutine());
                break;
            }
            case ACT_STATE.MOVE_SHOT1: {    // 移動弾(1方向)
                // Both move-and-shoot actions run a mover and a shooter side by side; they take
                // turns through isShotMot, so turns and shot motions don't overlap.
                AddActCoroutine(MoveActCoroutine());
                AddActCoroutine(ShotActCoroutine(GetShotWait()));
                break;
            }
            case ACT_STATE.MOVE_SHOT2: {    // 移動弾(3方向)
                AddActCoroutine(Move3WayShotActCoroutine());
                AddActCoroutine(ShotActCoroutine(GetShotWait()));
                break;
            }
            case ACT_STATE.BOUND_ATTACK:    // バウンド攻撃
            {    
                AddActCoroutine(BoundAttackActCoroutine());
                break;
            }
            case ACT_STATE.SUMMON:  // 召喚
            {   
                AddActCoroutine(SummonActCoroutine());
                break;
            }

            case ACT_STATE.MAGIC:   // 魔法(ガチャ)
            {    
                AddActCoroutine(MagicActCoroutine());
                break;
            }
            case ACT_STATE.ROT_MAGIC:   // 魔法(回転ガチャ)
            {    
                AddActCoroutine(RotMagicActCoroutine());
                break;
            }
            case ACT_STATE.MOVE: {  // 移動
                AddActCoroutine(MoveActCoroutine());
                break;
            }
        }
    }

    void AddActCoroutine(IEnumerator coMethod) {
        // The coroutine starts before it is listed, so its code up to the first yield runs inside
        // this call.
        StartCoroutine(coMethod);
        actCoroutineList.Add(coMethod);
    }

    /// <summary>
    /// Counterpart of AddActCoroutine: stops one action coroutine and removes it from the list.
    /// </summary>
    void SubActCoroutine(IEnumerator coMethod) {
        StopCoroutine(coMethod);
        actCoroutineList.Remove(coMethod);
    }

    // 首振り行動コルーチン
    IEnumerator IdleActCoroutine() {
        // Returns to the centre at walk speed scaled by anger, turning to face the target before
        // and after the move, then hands over to the next action.
        isHitMot = true;

        while (IsMotionWait()) {
            yield return null;
        }

        if(moveTargetPos.Length <= (int)MOVE_TARGET.IDLE){
            yield return null;
            SetNextAct();
            yield break;
        }

        SetTurn(moveTargetPos[(int)MOVE_TARGET.IDLE]);
        while(IsTurnWait()){
            yield return null;
        }

        while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.IDLE], param.GetWalkSpeed() * GetAngrySpeedRate())) {
            yield return null;
        }

        SetTurn(moveTargetPos[(int)MOVE_TARGET.IDLE]);
        while(IsTurnWait()){
            yield return null;
        }
        SetNextAct();
    }

    // 移動行動コルーチン
    IEnumerator MoveActCoroutine() {
        // Builds a six-leg zigzag between the upper corners and the centre, starting on the side
        // of the nearest player. With that player to the right, the route is RIGHT_UP, CENTER,
        // LEFT_UP, CENTER, RIGHT_UP, CENTER.
        if(moveTargetPos.Length == 0){
            yield return null;
            SetNextAct();
            yield break;
        }

        moveTargetList.Clear();
        
        if(PlayerManager.Instance.GetNearPlayerDir(transform.position).x > 0.0f) {
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
        }else{
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
        }

        bool move          = true;
        int  targetID      = 0;
        if (moveTargetList.Count <= targetID) {
            yield return null;
            SetNextAct();
            yield break;
        } else {
            // Waits for any turn or shot motion before the first turn, so the parallel shot
            // coroutine's motion is never cut by a turn.
            while (IsTurnWait() || isShotMot) {
                yield return null;
            }
            SetTurn(moveTargetList[targetID]);
        }

        while (IsTurnWait() || isShotMot) {
            yield return null;
        }

        while (move) {
            if (moveTargetList.Count <= targetID) {
                yield return null;
                SetNextAct();
                yield break;
            }else {
                Vector3 target = moveTargetList[targetID];
                // MoveTarget returns true on arrival; only then does the index advance, while it
                // is called again each frame until that point, including during shot motions.
                if (MoveTarget(target, param.GetWalkSpeed() * GetAngrySpeedRate())) {
                    targetID++;
                    if (targetID >= moveTargetList.Count) {
                        move = false;
                    }else{
                        // Waypoints whose x is exactly 0 skip the turn check.
                        if(!moveTargetList[targetID].x.Equals(0.0f)) {   // 左右移動の場合
                            // 向きが変わったらターン
                            bool _isLeft = TargetIsLeft(moveTargetList[targetID]);
                            // Turns only when the next waypoint lies on the other side; it first
                            // lets a running shot finish, and after the turn it pauses for 0.5 s.
                            if (_isLeft != isLeft) {
                                while (isShotMot) {
                                    yield return null;
                                }
                                if (SetTurn(moveTargetList[targetID])) {
                                    while (IsTurnWait() || isShotMot) {
                                        yield return null;
                                    }

                                    if(targetID > 0){ // 初期化用で設定されるのでその場合は減らさない
                                        float waitTimer = 0.0f;
                                        while(waitTimer < 0.5f){
                                            waitTimer += Time.deltaTime;
                                            yield return null;
                                        }
                                    } 
                                }
                            }
                        }
                    }
                } else {
                    yield return null;
                }
            }
        }
        SetNextAct();
    }

    // 移動行動コルーチン(3方向)
    IEnumerator Move3WayShotActCoroutine() {
        // Same zigzag as MoveActCoroutine, but each side change also plays a 3-way shot. The
        // parallel ShotActCoroutine still fires its own single shots, because it clears is3Way
        // before each one.
        if(moveTargetPos.Length == 0){
            yield return null;
            SetNextAct();
            yield break;
        }

        moveTargetList.Clear();

        if(PlayerManager.Instance.GetNearPlayerDir(transform.position).x > 0.0f) {
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
        }else{
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
        }

        bool move          = true;
        int  targetID      = 0;
        if (moveTargetList.Count <= targetID) {
            yield return null;
            SetNextAct();
            yield break;
        } else {
            while (IsTurnWait() || isShotMot) {
                yield return null;
            }
            SetTurn(moveTargetList[targetID]);
        }

        while (IsTurnWait() || isShotMot) {
            yield return null;
        }

        while (move) {
            if (moveTargetList.Count <= targetID) {
                yield return null;
                SetNextAct();
                yield break;
            }else {
                Vector3 target = moveTargetList[targetID];
                if (MoveTarget(target, param.GetWalkSpeed() * GetAngrySpeedRate())) {
                    targetID++;
                    if (targetID >= moveTargetList.Count) {
                        move = false;
                    }else{
                        if(!moveTargetList[targetID].x.Equals(0.0f)) {   // 左右移動の場合
                            // 向きが変わったらターン
                            bool _isLeft = TargetIsLeft(moveTargetList[targetID]);
                            if (_isLeft != isLeft) {
                                while (isShotMot) {
                                    yield return null;
                                }
                                if (SetTurn(moveTargetList[targetID])) {
                                    while (IsTurnWait() || isShotMot) {
                                        yield return null;
                                    }
                                    
                                    // ここから弾
                                    isShotMot = true;
                                    is3Way    = true;
                                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK4);
							        
                                    // One frame lets the trigger start the attack motion; polling
                                    // IsMotionWait on the same frame could find the old motion
                                    // already done.
                                    yield return null; // 攻撃モーションに派生するまで
                                    while (IsMotionWait()) {
                                        yield return null;
                                    }
                                    isShotMot = false;

                                    if(targetID > 0){ // 初期化用で設定されるのでその場合は減らさない
                                        float waitTimer = 0.0f;
                                        while(waitTimer < 0.5f){
                                            waitTimer += Time.deltaTime;
                                            yield return null;
                                        }
                                    } 
                                }
                            }
                        }
                    }
                } else {
                    yield return null;
                }
            }
        }
        SetNextAct();
    }

    // 攻撃行動の入力コルーチン
    IEnumerator ShotActCoroutine(float interval) {
        bool act = true;
        float waitTimer = 0.0f;

        while (act) {
            waitTimer = 0.0f;
            while (waitTimer < interval) {
                waitTimer += Time.deltaTime;
                yield return null;
            }
            
            while (IsTurnWait() || isShotMot) {
                if (isShotMot) {
                    waitTimer = 0.0f;
                    while (waitTimer < interval) {
                        waitTimer += Time.deltaTime;
                        yield return null;
                    }
                } else {
                    yield return null;
                }
            }

            isShotMot = true;
            // Shots from this coroutine are always single-direction; the 3-way spread comes only
            // from ATTACK4 at the turns in MOVE_SHOT2.
            is3Way    = false;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);
            while (IsMotionWait()) {
                yield return null;
            }
            yield return null;
        }
    }

    // 召喚行動コルーチン
    IEnumerator SummonActCoroutine() {
        // Flies to CENTER_UP, faces the nearest player, looks to the front, waits 0.5 s, then
        // plays the summon motion and spawns enemies once the animation event sets isSummon.
        if(moveTargetPos.Length == 0){
            yield return null;
            SetNextAct();
            yield break;
        }

        float waitTimer = 0.0f;

        moveTargetList.Clear();
        moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.SUMMON]);

        int  targetID   = 0;
        if (moveTargetList.Count <= targetID) {
            yield return null;
            SetNextAct();
            yield break;
        } else {
            while (IsTurnWait() || isShotMot) {
                yield return null;
            }
            SetTurn(moveTargetList[targetID]);
        }

        while (IsTurnWait() || isShotMot) {
            yield return null;
        }

        bool move = true;
        while (move) {
            if (moveTargetList.Count <= targetID) {
                move = false;
                yield return null;
            }else {
                Vector3 target = moveTargetList[targetID];
                if (MoveTarget(target, param.GetWalkSpeed() * GetAngrySpeedRate())) {
                    targetID++;
                    if (targetID >= moveTargetList.Count) {
                        move = false;
                    }else{
                        if(!moveTargetList[targetID].x.Equals(0.0f)) {   // 左右移動の場合
                            // 向きが変わったらターン
                            bool _isLeft = TargetIsLeft(moveTargetList[targetID]);
                            if (_isLeft != isLeft) {
                                while (isShotMot) {
                                    yield return null;
                                }
                                if (SetTurn(moveTargetList[targetID])) {
                                    while (IsTurnWait() || isShotMot) {
                                        yield return null;
                                    }
                                    
                                    if(targetID > 0){ // 初期化用で設定されるのでその場合は減らさない
                                        waitTimer = 0.0f;
                                        while(waitTimer < 0.5f){
                                            waitTimer += Time.deltaTime;
                                            yield return null;
                                        }
                                    } 
                                }
                            }
                        }
                    }
                } else {
                    yield return null;
                } 
            }
        }

        // 近いプレイヤーの方を向く
        Vector3 dir = PlayerManager.Instance.GetNearPlayerDir(transform.position);
        SetTurn(dir.x < 0.0f);
        while(IsTurnWait()) {
            yield return null;
        }

        // 中央を向く
        modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT);

        waitTimer = 0.0f;
        while(waitTimer < 0.5f){
            waitTimer += Time.deltaTime;
            yield return null;
        }

        while (IsMotionWait()) {
            yield return null;
        }

        // 召喚
        {
            // The flag is cleared before the trigger so that a value left from before can't
            // release the wait ahead of this motion's event.
            isSummon = false;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK6);

            // Room left under the cap of 12; with 10 enemies alive, this is 2, so only the POS_0
            // and POS_1 entries spawn. At 12 or more it is 0 or below, and nothing spawns.
            int summonNum = SUMMON_NUM_MAX - EnemyManager.Instance.GetEnemyNum();
            
            summonList.Clear();
            summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.BOUND, summonPos[(int)SUMMON_TARGET.POS_0], true));
            summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.WALK, summonPos[(int)SUMMON_TARGET.POS_1], false));
            summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.WALK, summonPos[(int)SUMMON_TARGET.POS_2], true));
            summonList.Add(new BossObject.SummonInfo(ENEMY_KIND.BOUND, summonPos[(int)SUMMON_TARGET.POS_3], false));

            //== 召喚実行
            int summonID = 0;
            bool summon = true;
            while(isSummon == false) {
                yield return null;
            }

            // Creates one enemy per frame, stopping at whichever comes first: the room left or the
            // four entries in summonList.
            while(summon) {
                if(summonID >= summonNum) {
                    summon = false;
                    yield return null;
                }else if(summonList.Count <= summonID) {
                    summon = false;
                    yield return null;
                }else {
                    SummonEnemy(summonList[summonID]);
                    if(++summonID >= summonList.Count) {
                        summon = false;
                    }
                }
                yield return null;
            }
            
            while(IsMotionWait()) {
                yield return null;
            }

            waitTimer = 0.0f;
            while(waitTimer < 0.5f){
                waitTimer += Time.deltaTime;
                yield return null;
            }
        }

        SetNextAct();
    }
	
	// 敵の召喚
	void SummonEnemy(BossObject.SummonInfo info) {
		// A null result from CreateEnemy skips the effect and setup; a created enemy is marked as
		// summoned and given a start value of 1.0.
		EnemyObject enemy = EnemyManager.Instance.CreateEnemy(info.pos, info.kind, info.isLeft, 0.0f, false);
		if(enemy) {
			EffectManager.Instance.Play(EffectManager.EFFECT_ID._051_DRUNK_SUMMON, EffectManager.PLAY_ID.PLAY_ID_1,
				(info.pos + summonEffPos), Vector3.zero, Vector3.one, true
			);
			enemy.SetIsSummon(true);
			enemy.SetStart(1.0f);
		}
	}

    // バウンド攻撃
    IEnumerator BoundAttackActCoroutine() {
        // Bound attack: from the centre, the boss locks a direction toward the nearest player,
        // winds up with its body colliders off, then bounces around the move range at 30 times the
        // anger rate with only the bounce hitbox live, and finishes dizzy on the ground.
        SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
        while(IsTurnWait()){
            yield return null;
        }

        while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE], param.GetWalkSpeed() * GetAngrySpeedRate())) {
            yield return null;
        }

        isHitMot = false;
        // The direction is taken once here, so the opening charge doesn't track the player after
        // this point.
        Vector3 dir = PlayerManager.Instance.GetNearPlayerDir(transform.position);
        SetTurn(dir.x < 0.0f);
        while(IsTurnWait()) {
            yield return null;
        }
        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK3);
        modelCtrl.SetMotionState_Face(dir.x > 0.0f ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT);

        if(coll2dObj){
            coll2dObj.SetActive(false);
        }

        if (hitCollObj) { 
            hitCollObj.SetActive(false); 
        }

        float posZ = modelParent.localPosition.z;
        // The model's Z is moved from posZ toward rotColl during the windup; the reverse call in
        // the loop below brings it back.
        while(!MovePosZ(posZ, rotColl, 2.0f, 1.0f)){
            yield return null;
        }

        while (IsMotionWait()) {
            yield return null;
        }

        float waitTimer = 0.0f;
        while(waitTimer < 2.0f){
            waitTimer += Time.deltaTime;
            yield return null;
        }

        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK3);
        while (IsMotionWait()) {
            yield return null;
        }

        modelCtrl.SetMotionState_Face(dir.x > 0.0f ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT);

        float speed = 30.0f * GetAngrySpeedRate();

        int count = 0;
        bool move   = true;
        bool moveZ   = true;
        while (move) {
            // モデル移動(Z軸)
            if(moveZ) {
                // When the model's Z is back, the body collider and the bounce hitbox turn on,
                // while hitCollObj stays off for the whole run.
                if(MovePosZ(rotColl, posZ, 0.5f, 1.0f)) {
                    if(coll2dObj){
                       coll2dObj.SetActive(true);
                    }

                    if (hitCollObj) { 
                        hitCollObj.SetActive(false); 
                    }

                    if(boundHitCollObj){
                        boundHitCollObj.SetActive(true);
                    }

                    moveZ = false;
                }
            }

            // A zero direction (player exactly at the boss) would leave MoveDir with nothing to
            // follow, so it is replaced with straight up.
            if(dir == Vector3.zero){
                dir = Vector3.up;
            }

            // Bounces only count after the Z return; MoveDir returning true means the move range
            // edge was reached.
            if (MoveDir(dir, speed) && !moveZ) {    // 移動範囲の端に到達したら反射
                // The attack ends on the first top-edge hit after more than ten bounces; the count
                // goes up on every bounce, because ++count is evaluated before the && check.
                if(++count > 10 && IsPosOutOfMoveTop(dir*speed)) {
                    move   = false;
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_UP);

                    break;
                }

                if(IsPosOutOfMoveTop(dir*speed)) {
                    // Top and bottom hits flip y and set the x size to the y size, so the path
                    // becomes 45 degrees: (0.6, 0.8) hitting the top becomes (0.8, -0.8).
                    dir = new Vector3(dir.x > 0.0f ? Mathf.Abs(dir.y) : -Mathf.Abs(dir.y) , -dir.y);
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_UP);
                } else if(IsPosOutOfMoveBottom(dir*speed)) {
                    dir = new Vector3(dir.x > 0.0f ? Mathf.Abs(dir.y) : -Mathf.Abs(dir.y) , -dir.y);
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_DOWN);
                } else if(IsPosOutOfMoveLeft(dir*speed)) {
                    // Side hits flip x and set the y size to the x size, again giving a 45 degree
                    // diagonal.
                    dir = new Vector3( -dir.x , dir.y > 0.0f ? Mathf.Abs(dir.x) : -Mathf.Abs(dir.x));
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_LEFT);
                } else if(IsPosOutOfMoveRight(dir*speed)) {
                    dir = new Vector3( -dir.x , dir.y > 0.0f ? Mathf.Abs(dir.x) : -Mathf.Abs(dir.x));
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_RIGHT);
                }

                AudioManager.Instance.PlaySE("SE38", transform.position.x);

                modelCtrl.SetMotionState_Face(dir.x > 0.0f ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT);

                // Holds 0.1 s at each bounce for the hit motion.
                waitTimer = 0.0f;
                while(waitTimer < 0.1f){
                    waitTimer += Time.deltaTime;
                    yield return null;
                }
            }
            yield return null;
        }
        
        // 先行入力の為の間隔
        waitTimer = 0.0f;
        while(waitTimer < 0.1f){
            waitTimer += Time.deltaTime;
            yield return null;
        }
 
        // Restores the normal colliders and hides the bounce hitbox before the end motion.
        if(coll2dObj){
            coll2dObj.SetActive(true);
        }

        if (hitCollObj) { 
            hitCollObj.SetActive(true);
        }

        if(boundHitCollObj){
            boundHitCollObj.SetActive(false);
        }

        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK3);
        while (IsMotionWait()) {
            yield return null;
        }
        
        isHitMot = true;
        isDizzy  = true;
        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DIZZY);
        // Falls straight down until MoveDir reports the bottom of the move range, then stays dizzy
        // for dizzyWait seconds before walking back to the centre.
        while(!MoveDir(Vector3.down, param.GetWalkSpeed() * GetAngrySpeedRate())){
            yield return null;
        }

        AudioManager.Instance.PlaySE("SE234", transform.position.x);

        waitTimer = 0.0f;
        while (waitTimer < dizzyWait) {
            waitTimer += Time.deltaTime;
            yield return null;
        }
        isDizzy = false;
        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);

        SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
        while(IsTurnWait()) {
            yield return null;
        }
        
        while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE], param.GetWalkSpeed() * GetAngrySpeedRate())) {
            yield return null;
        }
        SetNextAct();
    }

    // 魔法ガチャ
    IEnumerator MagicActCoroutine() {
        Vector3 dir = PlayerManager.Instance.GetNearPlayerDir(transform.position);
        // Goes to the bottom corner on the nearest player's side: LEFT_DOWN when that player is to
        // the left, otherwise RIGHT_DOWN. This move uses plain walk speed, without the anger rate.
        Vector3 target = moveTargetPos[dir.x < 0.0f ? (int)MOVE_TARGET.MAGIC_LEFT : (int)MOVE_TARGET.MAGIC_RIGHT];  // 左右どちらか
        SetTurn(target);
        while(IsTurnWait()) {
            yield return null;
        }

        while (!MoveTarget(target, param.GetWalkSpeed())) {
            yield return null;
        }

        // Faces the stage centre before charging, so the beam fires across the stage.
        SetTurn(StageManager.Instance.GetCenterPos());
        while(IsTurnWait()) {
            yield return null;
        }

        isHitMot = false;
        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK2);
		// The handle is kept so that the ATTACK2 event or StopAct can cut the charge sound.
		beamChargeSE = AudioManager.Instance.PlaySE("SE236");

        float waitTimer = 0.0f;
        while(waitTimer < 2.0f){
            waitTimer += Time.deltaTime;
            yield return null;
        }

        while (IsMotionWait()) {
            yield return null;
        }

        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK2);
        // One frame lets ATTACK2 take over before its end is polled.
        yield return null;

        while (IsMotionWait()) {
            yield return null;
        }

        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK2);
        while (IsMotionWait()) {
            yield return null;
        }

        isHitMot = true;
        // After the beam, the boss is idle and tired for tiredWait seconds before the next action.
        isTired  = true;
        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TIRED);

        waitTimer = 0.0f;

        while (waitTimer < tiredWait) {
            waitTimer += Time.deltaTime;
            yield return null;
        }
        isTired = false;
        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);

        SetNextAct();
    }

    // 回転魔法ガチャ
    IEnumerator RotMagicActCoroutine() {
        // Spin attack: at CENTER_UP, the boss charges, then spins while descending to
        // ROT_MAGIC_POS_DOWN and rising to ROT_MAGIC_POS_UP, while UpdateRotMagicColl turns the
        // side beam colliders on and off each frame from the current yaw; the boss then falls
        // dizzy and walks back to the centre.
        SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_UP]);
        while(IsTurnWait()) {
            yield return null;
        }

        while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.CENTER_UP], param.GetWalkSpeed() * GetAngrySpeedRate())) {
            yield return null;
        }

        isHitMot = false;
        Vector3 dir = PlayerManager.Instance.GetNearPlayerDir(transform.position);
        SetTurn(dir.x < 0.0f);
        while(IsTurnWait()) {
            yield return null;
        }
        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK5);
		beamChargeSE = AudioManager.Instance.PlaySE("SE236");
        modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT);
        while (IsMotionWait()) {
            yield return null;
        }

        float waitTimer = 0.0f;
        while(waitTimer < 2.0f){
            waitTimer += Time.deltaTime;
            yield return null;
        }

        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK5);

        waitTimer = 0.0f;
        // The charge sound is swapped for the shoot sound 0.68 s into ATTACK5.
        while(waitTimer < 0.68f){
            waitTimer += Time.deltaTime;
            yield return null;
        }

        AudioManager.Instance.StopSE(beamChargeSE);
		beamShootSE = AudioManager.Instance.PlaySE("SE237");

        while (IsMotionWait()) {
            yield return null;
        }

        float _rotSpeed = 0.0f;
        float t = 0.0f;
        float addTime = 0.5f;

        while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.ROT_MAGIC_POS_DOWN], moveDownSpeed * GetAngrySpeedRate())) {

            // t grows by deltaTime divided by 0.5, and Mathf.Lerp clamps it at 1, so the spin
            // speed reaches rotSpeedDown after 0.5 s (30 frames at 60 fps).
            t += (1 / addTime) * (Time.deltaTime);
            _rotSpeed = Mathf.Lerp(
                0.0f,
                rotSpeedDown,
                t
                );
            modelParent.Rotate(Vector3.up * _rotSpeed);
            UpdateRotMagicColl(true);
         
            yield return null;
        }

        // After arriving, the boss keeps spinning at the last speed until GetTwistAroundAxis
        // between the current rotation and a 45 degree yaw is at most rotColl.
        while(GetTwistAroundAxis(Quaternion.Euler(0,45,0),modelParent.localRotation, Vector3.up) > rotColl){
            modelParent.Rotate(Vector3.up * _rotSpeed);
            UpdateRotMagicColl(true);
            yield return null;
        }

        _rotSpeed = 0.0f;
        t = 0.0f;
        addTime = 0.5f;

        while (_rotSpeed < 0.1f)
        {

            t += (1 / addTime) * (Time.deltaTime);
            _rotSpeed = Mathf.Lerp(
                rotSpeedDown,
                0.0f,
                t
                );
            modelParent.Rotate(Vector3.up * _rotSpeed);
            UpdateRotMagicColl(true);

            yield return null;
        }

        _rotSpeed = 0.0f;
        t = 0.0f;
        addTime = 0.5f;

        // The rise spins the opposite way (Vector3.down) and ramps to rotSpeedUp over the same 0.5
        // s.
        while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.ROT_MAGIC_POS_UP], moveUpSpeed * GetAngrySpeedRate())) {

            t += (1 / addTime) * (Time.deltaTime);
            _rotSpeed = Mathf.Lerp(
                0.0f,
                rotSpeedUp,
                t
                );
            modelParent.Rotate(Vector3.down * _rotSpeed);
            UpdateRotMagicColl(true);

            yield return null;
        }

        while(GetTwistAroundAxis(Quaternion.Euler(0,45,0),modelParent.localRotation, Vector3.up) > rotColl){
            modelParent.Rotate(Vector3.down * rotSpeedUp);
            UpdateRotMagicColl(true);
            yield return null;
        }

        _rotSpeed = 0.0f;
        t = 0.0f;
        addTime = 0.5f;
        while (_rotSpeed < 0.1f)
        {

            t += (1 / addTime) * (Time.deltaTime);
            _rotSpeed = Mathf.Lerp(
                rotSpeedUp,
                0.0f,
                t
                );
            modelParent.Rotate(Vector3.up * _rotSpeed);
            UpdateRotMagicColl(true);

            yield return null;
        }
        // The beam colliders are forced off and the shoot sound stopped before the end motion.
        UpdateRotMagicColl(false);
        AudioManager.Instance.StopSE(beamShootSE);
        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK5);
        while (IsMotionWait()) {
            yield return null;
        }

        isHitMot = true;
        isDizzy  = true;
        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DIZZY);

        // Turns back toward zero yaw at rotSpeedDown until within rotColl, then snaps to identity
        // so no spin is left before the fall.
        while (GetTwistAroundAxis(Quaternion.Euler(0, 0, 0), modelParent.localRotation, Vector3.up) > rotColl) {
            modelParent.Rotate(Vector3.down * rotSpeedDown);
            UpdateRotMagicColl(true);
            yield return null;
        }

        modelParent.localRotation = Quaternion.identity;
        // Falls to the bottom of the move range, stays dizzy for dizzyWait seconds, then returns
        // to the centre.
        while (!MoveDir(Vector3.down, param.GetWalkSpeed() * GetAngrySpeedRate())) {
            yield return null;
        }

        waitTimer = 0.0f;

        while (waitTimer < dizzyWait) {
            waitTimer += Time.deltaTime;

            yield return null;
        }
        isDizzy = false;
        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
        
        SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE]);
        while(IsTurnWait()) {
            yield return null;
        }
        
        while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE], param.GetWalkSpeed() * GetAngrySpeedRate())) {
            yield return null;
        }
        
        SetNextAct();
    }

    // 回転魔法ガチャ当たり判定調整用
    void UpdateRotMagicColl(bool tf)
    {
        // With tf true, both beam colliders are off unless GetTwistAroundAxis puts the rotation
        // within rotColl of a 90 or 270 degree yaw. Beam hit effects are created on each side only
        // when none is playing there, so at most one per side exists at a time.
        if (tf)
        {
            rotMagicAttackCollR.enabled = false;
            rotMagicAttackCollL.enabled = false;
            if (GetTwistAroundAxis(Quaternion.Euler(0, 270, 0), modelParent.localRotation, Vector3.up) < rotColl || GetTwistAroundAxis(Quaternion.Euler(0, 90, 0), modelParent.localRotation, Vector3.up) < rotColl)
            {
                rotMagicAttackCollR.enabled = true;
                rotMagicAttackCollL.enabled = true;
                // These spots match the ones UpdateProc keeps the effects at: 2 units beyond each
                // side of the move range and 2 above the boss.
                Vector3 effectPosL = new Vector3(moveRangeLeft - 2, transform.position.y + 2);
                Vector3 effectPosR = new Vector3(moveRangeRight + 2, transform.position.y + 2);
                if(!beamHitL || !beamHitL.IsPlay()){
                    beamHitL = EffectManager.Instance.Play(
                        EffectManager.EFFECT_ID._078_DRUNK_BEAM_HIT,
                        EffectManager.PLAY_ID.PLAY_ID_1,
                        effectPosL,
                        new Vector3(0, 0, 0),
                        Vector3.one,
                        false
                    );
                }
                
                if(!beamHitR || !beamHitR.IsPlay()){
                    beamHitR = EffectManager.Instance.Play(
                        EffectManager.EFFECT_ID._078_DRUNK_BEAM_HIT,
                        EffectManager.PLAY_ID.PLAY_ID_1,
                        effectPosR,
                        new Vector3(0, 0, 0),
                        Vector3.one,
                        false
                    );
                }
               
            }
        }
        else
        {
            rotMagicAttackCollR.enabled = false;
            rotMagicAttackCollL.enabled = false;
        }
        }

    // 当たり判定
    void OnTriggerEnter2D(Collider2D col) {
        // Only colliders with a Rigidbody are considered; their object is hit along the direction
        // from the boss to that body if it implements IHitAttackEnemy.
        if (col.attachedRigidbody == null) { return; }

        IHitAttackEnemy hitAttack = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
        if (hitAttack != null) {
					hitAttack.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
        }
    }

    /// <summary>
    /// Repeats the hit for every physics step the overlap lasts, so the receiver sees many calls in
    /// a row while it stays in contact.
    /// </summary>
    void OnTriggerStay2D(Collider2D col) {
        if (col.attachedRigidbody == null) { return; }

        IHitAttackEnemy hitAttack = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
        if (hitAttack != null) {
			hitAttack.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
        }
    }

    /// <summary>
    /// Only sets the flag that makes UpdateProc skip frames; the action coroutines are not stopped
    /// here, as OnDisable does.
    /// </summary>
    void IPausableObject.Pause() {
        if (isPause) { return; }

        isPause = true;
    }

    void IPausableObject.Resume() {
        // Clearing the flag lets UpdateProc run again from the next frame; a second Resume does
        // nothing.
        if (!isPause) { return; }

        isPause = false;
    }
}
}
