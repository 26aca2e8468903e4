/*
 * Drives a flying boss that alternates moves and summons, then hands the fight to a final summoned
 * monster. Start places it at the centre of a move box derived from the stage and subscribes
 * UpdateProc to every frame. UpdateProc steps the inherited state (ACT_WAIT, ACT, DEAD_ACT, DEAD),
 * while behaviour inside ACT runs as one coroutine at a time chosen by SetAct. Each action
 * coroutine ends by calling SetNextAct, so GetNextAct's IDLE, MOVE_H, MOVE_V, SUMMON cycle is
 * driven from inside the coroutines themselves. After the fifth skull wave the MONSUTA spawn sets
 * summonEnd, and UpdateProc then stops acting and waits for that monster to be gone before dying.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using System;

namespace LORNEREX
{
    /// <summary>
    /// ボス6
    /// </summary>
    public class Boss6Object : BossObject, IPausableObject
    {
        // 行動定義
        private enum ACT_STATE
        {
            /// <summary>
            /// NONE is set by StopAct and starts no coroutine in SetAct; NUM only marks the end of
            /// the list and no case handles it.
            /// </summary>
            NONE = 0,
            IDLE,
            MOVE_H,
            MOVE_V,
            SUMMON,
            // 終端
            NUM,
        }

        /// <summary>
        /// 召喚数の最大
        /// </summary>
        private const int SUMMON_NUM_MAX = 12;

        /// <summary>
        /// 2Dコライダーの横
        /// </summary>
        private const float size_x = 6.0f;

        /// <summary>
        /// 2Dコライダーの縦
        /// </summary>
        private const float size_y = 12.0f;

        // 行動状態
        private ACT_STATE actState = ACT_STATE.IDLE;

        /// <summary>
        /// Counts finished MOVE_H and MOVE_V actions since the last summon; GetNextAct
        /// pre-increments it and resets it to 0 after a SUMMON.
        /// </summary>
        int actCnt = 0;

        /// <summary>
        /// Centre of the move box, set once in InitMoveTarget; the move coroutines steer toward it
        /// when no player is active.
        /// </summary>
        Vector3 initPos = Vector3.zero;

        /// <summary>
        /// 移動幅
        /// </summary>
        private const float moveRange = 10.0f;
        /// <summary>
        /// Seconds each move coroutine idles after turning and before it starts moving.
        /// </summary>
        private const float moveWait = 2.0f;

        /// <summary>
        /// Seconds held after the PRE_ATTACK1 motion settles, before Summon spawns the wave.
        /// </summary>
        private const float preAttackWait = 2.0f;
        /// <summary>
        /// Seconds held after the POST_ATTACK1 motion settles, before the final-wave check.
        /// </summary>
        private const float postAttackWait = 0.5f;

        /// <summary>
        /// Timer shared by the three timed pauses in SummonActCoroutine; it is reset to 0 before
        /// each pause, and only one summon coroutine runs at once because SetAct stops the previous
        /// action first.
        /// </summary>
        private float summonWaitTimer = 0;

        /// <summary>
        /// Index of the next skull wave in Summon, 0 to 4; at 5 Summon spawns nothing.
        /// </summary>
        int summonCnt = 0;
        /// <summary>
        /// Moves between summons: with 3, the order after a summon is MOVE_H (actCnt becomes 1),
        /// MOVE_V (2), MOVE_H (3), then SUMMON.
        /// </summary>
        private int summonActCnt = 3;
        /// <summary>
        /// Set by the fifth skull wave in Summon; SummonActCoroutine then spawns MONSUTA within the
        /// same action and clears it.
        /// </summary>
        bool summonMonsuta = false;
        /// <summary>
        /// Offset added to each spawn point for the summon effect, one unit above the enemy.
        /// </summary>
        private Vector3 summonEffPos = new Vector3(0.0f, 1.0f, 0.0f);
        // モンスターを召喚するまでのWAIT
        private const float summonMonsutaWait = 0.05f;

        /// <summary>
        /// Once true, UpdateProc's ACT branch stops all actions every frame, hides the model and
        /// waits for MONSUTA to be gone, and Summon returns at once; nothing in this class sets it
        /// back to false.
        /// </summary>
        private bool summonEnd = false;

        // 召喚されてくるエネミーのスポーンWAITフレーム
        private const float summonEnemyWait = 1.5f;

        /// <summary>
        /// Disabling the object halts the action coroutines but keeps them listed, so OnEnable can
        /// restart the same enumerators.
        /// </summary>
        private void OnDisable()
        {
            PauseActCoroutine();
        }

        private void OnEnable()
        {
            // Restarts each listed enumerator; a C# iterator continues from its last yield, so
            // each action resumes rather than begins again.
            ResumeActCoroutine();
        }

        private void PauseActCoroutine()
        {
            var actCoroutineArray = actCoroutineList.ToArray();
            foreach (var actCoroutine in actCoroutineArray)
            {
                StopCoroutine(actCoroutine);
            }
        }

        private void ResumeActCoroutine()
        {
            var actCoroutineArray = actCoroutineList.ToArray();
            foreach (var actCoroutine in actCoroutineArray)
            {
                StartCoroutine(actCoroutine);
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // 移動可能な範囲を初期化
            InitMoveTarget();

            // 継承初期化
            Init();

            // 毎フレーム呼ばれます
            this.UpdateAsObservable()
                .Subscribe(_ => UpdateProc())
                .AddTo(gameObject);
            return;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void Init()
        {
            base.Init();
            // モデルを初期化
            modelParent.localRotation = Quaternion.identity;
            modelParent.localScale = Vector3.one * 0.35f;
            modelParent.localPosition = Vector3.up * 0.2f;
            // The Any motion state starts at 0; each skull wave in Summon raises it by one, up to
            // 5.
            modelCtrl.SetMotionState_Any(0);
        }

        /// <summary>
        /// 破棄された時に呼ばれる
        /// </summary>
        private void OnDestroy()
        {
            // モデルを返す
            ReturnModel();
            // 行動停止
            StopAct();
        }

        /// <summary>
        /// 移動可能値を初期化
        /// </summary>
        private void InitMoveTarget()
        {
            // Insets the box by the collider size: with stageMinX 0, stageMaxX 40 and stageMaxY
            // 30, the box is x 6 to 34 and y 1 to 15 (30 - 12 - 3), and the boss starts at (20,
            // 8).
            moveRangeLeft = (Singleton<StageManager>.Instance).stageMinX + size_x;
            moveRangeRight = (Singleton<StageManager>.Instance).stageMaxX - size_x;
            moveRangeBottom = 1.0f;
            moveRangeTop = (Singleton<StageManager>.Instance).stageMaxY - size_y - 3;
            // 初期位置は移動範囲の中央
            float initX = (moveRangeLeft + moveRangeRight) * 0.5f;
            float initY = (moveRangeBottom + moveRangeTop) * 0.5f;
            initPos = new Vector3(initX, initY);
            transform.localPosition = initPos;
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        private void UpdateProc()
        {
            // 破棄されていたら
            if (this == null)
            {
                // Unity's overloaded == reports a destroyed component as null, so a frame callback
                // arriving after destruction stops here.
                return;
            }

            if (isPause)
            {
                // While paused nothing advances here, including the wait countdown; the flag is
                // toggled by the IPausableObject methods.
                return;
            }

            // ゲーム中でなければSE停止
            if (Singleton<StageManager>.Instance.GetState() != StageManager.FSM_STATE.GAME
                && moveZSE.status != CriAtomExPlayback.Status.Removed)
            {
                // Outside the GAME stage state the movement sound is stopped unless its playback
                // has already been removed.
                AudioManager.Instance.StopSE(moveZSE);
            }

            // The inherited state only moves forward here: ACT_WAIT to ACT, ACT to DEAD_ACT,
            // DEAD_ACT to DEAD.
            switch (GetState())
            {
                case STATE.ACT_WAIT:
                    // Nothing in ACT_WAIT advances while a motion is still playing, including the
                    // wait countdown.
                    if (IsMotionWait()) break;
                    // エフェクト更新
                    UpdateAuraEffect();
                    // 待ち時間があるよ
                    if (waitTimer > 0.0f)
                    {
                        // Counts down the inherited waitTimer; the boss starts acting only after
                        // it reaches 0 and PlayerManager reports ready, and stays in ACT_WAIT
                        // until both hold.
                        waitTimer -= Time.deltaTime;
                    }
                    else
                    {
                        // 待ち終わる
                        if (Singleton<PlayerManager>.Instance.IsReady())
                        {
                            // 行動開始
                            SetAct(ACT_STATE.IDLE);
                            // やられモーション
                            isHitMot = true;
                            // IDLE is set before the state switch, so its coroutine is already
                            // running when the first ACT update happens.
                            SetState(STATE.ACT);
                        }
                    }
                    // Colliders are switched on and SetBossReady is called on every ACT_WAIT
                    // frame, not just once.
                    if (coll2dObj) coll2dObj.SetActive(true);
                    if (hitCollObj) hitCollObj.SetActive(true);
                    SetBossReady();
                    break;
                case STATE.ACT:
                    // After the final monster summon the boss no longer acts and waits for every
                    // MONSUTA to be gone.
                    if (summonEnd)
                    {
                        // 行動終了　画面から消える！
                        StopAct();
                        // あたり判定終了
                        if (coll2dObj) coll2dObj.SetActive(false);
                        if (hitCollObj) hitCollObj.SetActive(false);
                        // The model is hidden only once the current motion, such as the DEATH
                        // trigger set in SummonActCoroutine, has finished.
                        if (!IsMotionWait())
                        {
                            modelParent.gameObject.SetActive(false);
                        }
                        // When the MONSUTA count reaches 0, the remaining enemies are killed and
                        // the boss moves to DEAD_ACT.
                        if (Singleton<EnemyManager>.Instance.GetEnemyNum(ENEMY_KIND.MONSUTA) <= 0)
                        {
                            // モンススタ全部倒したらボス倒す
                            Singleton<EnemyManager>.Instance.KillAllEnemy();
                            // 死亡中の動き
                            SetState(STATE.DEAD_ACT);
                        }
                    }
                    else
                    {
                        // 特殊行動に入るまでの処理
                        ActUpdateBase();

                        // While not captured, ground and ceiling checks run and the motion
                        // parameters follow the body's velocity.
                        if (!isCapturedBubble)
                        {
                            // 足場に設置してるかどうかの判定
                            isGround = IsGround();
                            isCeil = IsCeil();

                            // 移動アニメーションの設定
                            SetMotionParam();
                        }
                        else
                        {
                            // While captured in a bubble, the local transform is held at zero
                            // position, unit scale and no rotation, and both ground flags are
                            // cleared.
                            transform.localPosition = Vector3.zero;
                            transform.localScale = Vector3.one;
                            transform.localRotation = Quaternion.identity;
                            isGround = false;
                            isCeil = false;
                        }
                    }
                    break;
                case STATE.DEAD_ACT:
                    // DEAD_ACT waits for the current motion to end, then does its teardown in one
                    // frame and moves straight to DEAD.
                    if (IsMotionWait()) break;
                    // 攻撃とか移動を停止
                    StopAct();
                    // エフェクト更新
                    UpdateAuraEffect();
                    // ゲームスピードを戻す
                    SetSpeedDownRate(1.0f);
                    // あたり判定終了
                    if (coll2dObj) coll2dObj.SetActive(false);
                    if (hitCollObj) hitCollObj.SetActive(false);
                    // BGM停止
                    AudioManager.Instance.StopBGM();
                    // 死亡状態へ
                    SetState(STATE.DEAD);
                    break;
                // DEAD calls Dead only once the enemy manager reports no enemies of any kind;
                // until then it checks again each frame.
                case STATE.DEAD:
                    // 全部の敵を倒したかを確認
                    if (Singleton<EnemyManager>.Instance.GetEnemyNum() <= 0)
                    {
                        // 死亡演出スタート
                        Dead();
                    }
                    break;
            }
        }

        /// <summary>
        /// 撃破時の演出
        /// </summary>
        protected override bool DeadAct()
        {
            // あたり判定終了
            if (coll2dObj) coll2dObj.SetActive(false);
            if (hitCollObj) hitCollObj.SetActive(false);
            // Turns off both colliders and returns true.
            return true;
        }

        /// <summary>
        /// モーションパラメータの設定
        /// </summary>
        protected override void SetMotionParam()
        {
            // 速度と飛行状態
            modelCtrl.SetMotionState_VelocityX(rb.velocity.x);
            modelCtrl.SetMotionState_VelocityY(rb.velocity.y);
            // The animator always sees the boss as flying and not grounded, whatever IsGround
            // found.
            modelCtrl.SetMotionState_Ground(false);
            modelCtrl.SetMotionState_Flying(true);
            // HP設定
            var newHpRate = GetHPRate();
            // The HP rate is pushed to the animator only when it changes, with motionHpRate
            // caching the last value sent.
            if (motionHpRate != newHpRate)
            {
                motionHpRate = newHpRate;
                modelCtrl.SetMotionState_HP(motionHpRate, false);
            }
        }

        /// <summary>
        /// 次の行動を取得
        /// </summary>
        /// <returns>次の行動</returns>
        private ACT_STATE GetNextAct()
        {
            // IDLE is the fallback: NONE and NUM match no case, so GetNextAct called after StopAct
            // returns IDLE.
            ACT_STATE nextAct = ACT_STATE.IDLE;

            switch (actState)
            {
                case ACT_STATE.IDLE: nextAct = ACT_STATE.MOVE_H; break;
                case ACT_STATE.MOVE_H:
                    // 召喚ターン
                    if (++actCnt >= summonActCnt)
                    {
                        nextAct = ACT_STATE.SUMMON;
                    }
                    else
                    {
                        nextAct = ACT_STATE.MOVE_V;
                    }
                    break;
                case ACT_STATE.MOVE_V:
                    // 召喚ターン
                    if (++actCnt >= summonActCnt)
                    {
                        nextAct = ACT_STATE.SUMMON;
                    }
                    else
                    {
                        nextAct = ACT_STATE.MOVE_H;
                    }
                    break;
                case ACT_STATE.SUMMON:
                    // Resetting here starts the next three-move count.
                    actCnt = 0;
                    nextAct = ACT_STATE.MOVE_H;
                    break;
            }

            return nextAct;
        }

        /// <summary>
        /// 次の行動へ
        /// </summary>
        private void SetNextAct()
        {
            // Called as the last step of each action coroutine; the chosen action replaces the
            // running one through SetAct.
            var nextAct = GetNextAct();
            SetAct(nextAct);
        }
        /// <summary>
        /// 行動を止める
        /// </summary>
        private void StopAct()
        {
            // Clearing actState to NONE means a later GetNextAct returns IDLE.
            actState = ACT_STATE.NONE;
            // Stops every listed action coroutine, which can include the coroutine that reached
            // here through SetNextAct; the list is then emptied so OnEnable has nothing to
            // restart.
            foreach (var actCoroutine in actCoroutineList)
            {
                StopCoroutine(actCoroutine);
            }
            actCoroutineList.Clear();
            // Colliders stay on in normal play and are turned off while captured in a bubble.
            if (!isCapturedBubble)
            {
                if (coll2dObj) coll2dObj.SetActive(true);
                if (hitCollObj) hitCollObj.SetActive(true);
            }
            else
            {
                if (coll2dObj) coll2dObj.SetActive(false);
                if (hitCollObj) hitCollObj.SetActive(false);
            }
            // Also clears the tired, dizzy and summon flags and stops the movement sound, so every
            // action starts from the same base.
            isTired = false;
            isDizzy = false;
            isSummon = false;
            // SE
            AudioManager.Instance.StopSE(moveZSE);
        }
        /// <summary>
        /// 行動をセット
        /// </summary>
        /// <param name="_actState">行動状態</param>
        private void SetAct(ACT_STATE _actState)
        {
            // 行動を止める
            StopAct();

            // 行動状態をセット
            actState = _actState;

            // モーション設定
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);

            // Each action is one coroutine; StopAct above has stopped the previous one, so only
            // one runs at a time, and NONE or NUM start nothing.
            switch (actState)
            {
                default: break;
                case ACT_STATE.IDLE: AddActCoroutine(IdleActCoroutine()); break;
                case ACT_STATE.MOVE_H: AddActCoroutine(MoveHActCoroutine()); break;
                case ACT_STATE.MOVE_V: AddActCoroutine(MoveVActCoroutine()); break;
                case ACT_STATE.SUMMON: AddActCoroutine(SummonActCoroutine()); break;
            }
        }

        /// <summary>
        /// 行動コルーチンを追加
        /// </summary>
        /// <param name="coMethod">行動コルーチン</param>
        private void AddActCoroutine(IEnumerator coMethod)
        {
            // StartCoroutine runs the iterator up to its first yield before it is listed, so an
            // action that reaches SetNextAct without yielding sets up the next action before its
            // own enumerator is added.
            StartCoroutine(coMethod);
            actCoroutineList.Add(coMethod);
        }

        /// <summary>
        /// 行動コルーチンを削除
        /// </summary>
        /// <param name="coMethod">行動コルーチン</param>
        private void SubActCoroutine(IEnumerator coMethod)
        {
            // Stops and unlists a single action, leaving any others running.
            StopCoroutine(coMethod);
            actCoroutineList.Remove(coMethod);
        }

        /// <summary>
        /// 待機行動コルーチン
        /// </summary>
        private IEnumerator IdleActCoroutine()
        {
            // やられフラグをON
            isHitMot = true;

            while (IsMotionWait()) yield return null;

            // プレイヤーの位置を取得
            var pl = Singleton<PlayerManager>.Instance.GetNearPlayerPos(transform.position);

            // 方向転換
            SetTurn(pl, false);

            // 方向転換待ち
            while (IsTurnWait()) yield return null;

            // 次の行動へ
            SetNextAct();
        }

        /// <summary>
        /// 水平移動行動コルーチン
        /// </summary>
        private IEnumerator MoveHActCoroutine()
        {
            // プレイヤーの位置を取得
            var pl = Singleton<PlayerManager>.Instance.GetPlayerActNum() <= 0 ? initPos : Singleton<PlayerManager>.Instance.GetNearPlayerPos(transform.position);

            // 移動限界値内にプレイヤーが入っているかを確認
            float tgtPosX = pl.x;
            // Clamps the nearest player's x, or the centre's when no player is active, into the
            // move box.
            if (tgtPosX < moveRangeLeft)
            {
                tgtPosX = moveRangeLeft;
            }
            if (tgtPosX > moveRangeRight)
            {
                tgtPosX = moveRangeRight;
            }
            Vector3 target = new Vector3(tgtPosX, transform.position.y, transform.position.z);
            // ターゲットが遠すぎたら移動幅までに制限
            if (Mathf.Abs(transform.position.x - target.x) > moveRange)
            {
                // 移動先を移動幅分だけずらす
                if (transform.position.x > target.x)
                {
                    // Mirror of the case below for a target to the left.
                    target = new Vector3(transform.position.x - moveRange, target.y, target.z);
                }
                else
                {
                    // Caps the step at moveRange: from x 20 toward a clamped target of 34 the
                    // distance is 14, so the target becomes 30.
                    target = new Vector3(transform.position.x + moveRange, target.y, target.z);
                }
            }
            // Waits out any turn already in progress, because SetTurn only starts a new turn
            // animation when none is running.
            while (IsTurnWait())
            {
                yield return null;
            }

            // 方向転換
            SetTurn(pl, false);
            while (IsTurnWait()) yield return null;

            // Wait時間 移動前
            float waitTimer = 0;
            // A local waitTimer, separate from the inherited field used in ACT_WAIT, counts up to
            // moveWait (2 s).
            while (waitTimer < moveWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            // 移動停止フレームまでループ
            while (!MoveTarget(target, param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                // MoveTarget is called once per frame until it reports arrival; the speed is walk
                // speed times the angry rate, read again each frame.
                yield return null;
            }

            // 次の行動へ
            SetNextAct();
        }

        /// <summary>
        /// 垂直移動行動コルーチン
        /// </summary>
        private IEnumerator MoveVActCoroutine()
        {
            // プレイヤーの位置を取得
            var pl = Singleton<PlayerManager>.Instance.GetPlayerActNum() <= 0 ? initPos : Singleton<PlayerManager>.Instance.GetNearPlayerPos(transform.position);

            // 移動限界値内にプレイヤーが入っているかを確認
            float tgtPosY = pl.y;
            // Same as the horizontal move but on y, clamped between moveRangeBottom and
            // moveRangeTop.
            if (tgtPosY < moveRangeBottom)
            {
                tgtPosY = moveRangeBottom;
            }
            if (tgtPosY > moveRangeTop)
            {
                tgtPosY = moveRangeTop;
            }
            Vector3 target = new Vector3(transform.position.x, tgtPosY, transform.position.z);
            // ターゲットが遠すぎたら移動幅までに制限
            if (Mathf.Abs(transform.position.y - target.y) > moveRange)
            {
                // 移動先を移動幅分だけずらす
                if (transform.position.y > target.y)
                {
                    target = new Vector3(target.x, transform.position.y - moveRange, target.z);
                }
                else
                {
                    // From y 2 toward a clamped 15 the distance is 13, so the target becomes 12.
                    target = new Vector3(target.x, transform.position.y + moveRange, target.z);
                }
            }
            while (IsTurnWait())
            {
                yield return null;
            }

            // 方向転換
            SetTurn(pl, false);
            while (IsTurnWait()) yield return null;

            // Wait時間 移動前
            float waitTimer = 0;
            while (waitTimer < moveWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            // 移動停止フレームまでループ
            while (!MoveTarget(target, param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }

            // 次の行動へ
            SetNextAct();
        }

        /// <summary>
        /// 方向をセット
        /// </summary>
        /// <param name="_isLeft">左を向かせるか</param>
        protected override void SetTurn(bool _isLeft, bool isHalf = false)
        {
            // Only a change of direction can start a turn, and only when no turn is in progress;
            // isLeft is still updated when the turn animation is skipped.
            if (_isLeft != isLeft)
            {
                if (!IsTurnWait())
                {
                    // 振り向き処理開始
                    SetTurnWait();
                    if (_isLeft)
                    {
                        modelCtrl.SetMotionState_Face(ModelController.FACE.LEFT, true);
                        // Both directions fire TURN_R; the target face set just before it decides
                        // which way the model ends up.
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TURN_R);
                    }
                    else
                    {
                        modelCtrl.SetMotionState_Face(ModelController.FACE.RIGHT, true);
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TURN_R);
                    }
                }
                // After this, the face and the collider rotation are applied on every call: the
                // collider gets 0 degrees about y for left and 180 for right.
                isLeft = _isLeft;
            }
            // モデルパーツをひっくり返し
            modelCtrl.SetMotionState_Face(_isLeft ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT, true);
            // 当たり判定も
            coll2dObj.transform.rotation = Quaternion.Euler(
                0.0f,
                _isLeft ? 0.0f : 180.0f,
                0.0f);
        }

        /// <summary>
        /// 召喚行動コルーチン
        /// </summary>
        private IEnumerator SummonActCoroutine()
        {
            // Order: finish any turn, PRE_ATTACK1 then 2 s, spawn the wave, POST_ATTACK1 then 0.5
            // s, and after the fifth wave the MONSUTA spawn.
            while (IsTurnWait())
            {
                yield return null;
            }

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK1);
            while (IsMotionWait()) yield return null;
            summonWaitTimer = 0.0f;
            while (summonWaitTimer < preAttackWait)
            {
                summonWaitTimer += Time.deltaTime;
                yield return null;
            }

            // 召喚
            Summon();

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK1);
            while (IsMotionWait()) yield return null;
            summonWaitTimer = 0.0f;
            while (summonWaitTimer < postAttackWait)
            {
                summonWaitTimer += Time.deltaTime;
                yield return null;
            }

            // Only after the fifth wave: DEATH motion, a 0.05 s pause, then MONSUTA is spawned
            // half the collider height (6 units) above the boss, facing the boss's direction.
            if (summonMonsuta)
            {
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);
                summonWaitTimer = 0.0f;
                while (summonWaitTimer < summonMonsutaWait)
                {
                    summonWaitTimer += Time.deltaTime;
                    yield return null;
                }

                // モンスタ召喚
                SummonEnemy(new SummonInfo(ENEMY_KIND.MONSUTA, transform.position + Vector3.up * size_y * 0.5f, isLeft));

                while (IsMotionWait()) yield return null;

                while (IsMotionWait()) yield return null;

                // summonEnd hands control to UpdateProc, whose ACT branch now calls StopAct every
                // frame.
                summonEnd = true;
                summonMonsuta = false;
            }

            // yield return null resumes after the frame's Update calls, so on the final summon
            // UpdateProc, if in ACT and not paused, sees summonEnd and its StopAct stops this
            // coroutine before SetNextAct.
            yield return null;

            // 次の行動へ
            SetNextAct();
        }

        /// <summary>
        /// 召喚
        /// </summary>
        private void Summon()
        {
            // No more waves once the final monster has been called.
            if (summonEnd)
            {
                return;
            }
            // Each case spawns one wave: 2, 2, 2, 2 and 4 skulls, 12 in all, the same as
            // SUMMON_NUM_MAX; skulls at +3 x always get !isLeft and those at -3 x get isLeft.
            switch (summonCnt)
            {
                case 0:
                    {
                        // ドクロ召喚　右と左で一体づつ　
                        Vector3 offset = new Vector3(3.0f, 2.0f);
                        SummonEnemy(new SummonInfo(ENEMY_KIND.SKULL_O_V, transform.position + offset, !isLeft));
                        offset = new Vector3(-3.0f, 2.0f);
                        SummonEnemy(new SummonInfo(ENEMY_KIND.SKULL_O_H, transform.position + offset, isLeft));

                        // Raises the Any motion state to match the wave, 1 after the first up to 5
                        // after the last.
                        modelCtrl.SetMotionState_Any(1);
                    }
                    break;
                case 1:
                    {
                        // ドクロ召喚　入れ替え
                        Vector3 offset = new Vector3(3.0f, 9.0f);
                        SummonEnemy(new SummonInfo(ENEMY_KIND.SKULL_O_H, transform.position + offset, !isLeft));
                        offset = new Vector3(-3.0f, 9.0f);
                        SummonEnemy(new SummonInfo(ENEMY_KIND.SKULL_O_V, transform.position + offset, isLeft));

                        modelCtrl.SetMotionState_Any(2);
                    }
                    break;
                case 2:
                    {
                        // ドクロ召喚　左右置き換え
                        Vector3 offset = new Vector3(3.0f, 9.0f);
                        SummonEnemy(new SummonInfo(ENEMY_KIND.SKULL_O_V, transform.position + offset, !isLeft));
                        offset = new Vector3(-3.0f, 2.0f);
                        SummonEnemy(new SummonInfo(ENEMY_KIND.SKULL_O_H, transform.position + offset, isLeft));

                        modelCtrl.SetMotionState_Any(3);
                    }
                    break;
                case 3:
                    {
                        // ドクロ召喚　左右置き換え
                        Vector3 offset = new Vector3(-3.0f, 9.0f);
                        SummonEnemy(new SummonInfo(ENEMY_KIND.SKULL_O_V, transform.position + offset, isLeft));
                        offset = new Vector3(3.0f, 2.0f);
                        SummonEnemy(new SummonInfo(ENEMY_KIND.SKULL_O_H, transform.position + offset, !isLeft));

                        modelCtrl.SetMotionState_Any(4);
                    }
                    break;
                case 4:
                    {
                        // ドクロ召喚　左右一体づつ
                        Vector3 offset = new Vector3(3.0f, 9.0f);
                        SummonEnemy(new SummonInfo(ENEMY_KIND.SKULL_O_V, transform.position + offset, !isLeft));
                        offset = new Vector3(-3.0f, 2.0f);
                        SummonEnemy(new SummonInfo(ENEMY_KIND.SKULL_O_H, transform.position + offset, isLeft));
                        offset = new Vector3(-3.0f, 9.0f);
                        SummonEnemy(new SummonInfo(ENEMY_KIND.SKULL_O_H, transform.position + offset, isLeft));
                        offset = new Vector3(3.0f, 2.0f);
                        SummonEnemy(new SummonInfo(ENEMY_KIND.SKULL_O_V, transform.position + offset, !isLeft));

                        modelCtrl.SetMotionState_Any(5);

                        // 次はモンスタ召喚
                        summonMonsuta = true;
                    }
                    break;
                default:
                    // Past the fifth wave nothing spawns and summonCnt stays where it is.
                    return;
            }
            // Only reached after a wave has been spawned.
            summonCnt++;
        }

        /// <summary>
        /// 召喚エネミー呼び出し
        /// </summary>
        /// <param name="info">召喚情報</param>
        private void SummonEnemy(SummonInfo info)
        {
            // Creates the enemy with summonEnemyWait (1.5) as its spawn wait; the same value is
            // passed to SetStart below.
            var enemy = Singleton<EnemyManager>.Instance.CreateEnemy(info.pos, info.kind, info.isLeft, summonEnemyWait, false);
            // When CreateEnemy returns nothing, no effect plays and nothing more is done.
            if (enemy)
            {
                // 召喚エフェクトを呼び出す
                EffectManager.Instance.Play(
                    EffectManager.EFFECT_ID._124_BSKULL_SUMMON,
                    EffectManager.PLAY_ID.PLAY_ID_1,
                    info.pos + summonEffPos,
                    Vector3.zero,
                    Vector3.one,
                    true);
                // 敵側に召喚された情報を与える
                enemy.SetIsSummon(true);
                enemy.SetStart(summonEnemyWait);
            }
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            // Colliders without an attached rigidbody are ignored; the hit interface is looked up
            // on the rigidbody's object, not the collider's.
            if (col.attachedRigidbody == null)
            {
                return;
            }
            var enemy = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (enemy != null)
            {
                // The direction passed runs from the boss to the hit body's rigidbody position.
                enemy.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
            }
        }
        /// <summary>
        /// Repeats the same hit while the overlap lasts, so the target gets HitEnemyAttack on every
        /// physics step it stays inside.
        /// </summary>
        private void OnTriggerStay2D(Collider2D col)
        {
            if (col.attachedRigidbody == null)
            {
                return;
            }
            var enemy = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (enemy != null)
            {
                enemy.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
            }
        }

        /// <summary>
        /// Only sets isPause, which makes UpdateProc return early; the guard makes a second call do
        /// nothing.
        /// </summary>
        void IPausableObject.Pause()
        {
            if (isPause)
            {
                return;
            }

            isPause = true;
        }

        /// <summary>
        /// Clears isPause so UpdateProc runs again; a call when not paused does nothing.
        /// </summary>
        void IPausableObject.Resume()
        {
            if (!isPause)
            {
                return;
            }

            isPause = false;
        }
    }
}
