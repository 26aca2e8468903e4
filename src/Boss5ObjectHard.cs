using System.Collections;
using System.Collections.Generic;
using UniRx.Triggers;
using UniRx;
using System;
using UnityEngine;

namespace LORNEREX
{
    /// <summary>
    /// Boss5ObjectHard
    /// 
    /// ボスオブジェクト
    /// 
    /// </summary>
    public partial class Boss5ObjectHard : BossObject, IPausableObject
    {
        //----インスペクタ参照変数(定義はインスペクタで)----
        //----インスペクタ参照変数(定義はインスペクタで)----
        [SerializeField]
        private BossMagicAttack magicAttack;
        private ACT_STATE actState = ACT_STATE.IDLE;
        private const float tiredWait = 2.0f;
        private const float dizzyWait = 3.0f;
        private Vector3[] moveTargetPos = new Vector3[(int)MOVE_TARGET.NUM];
        private List<Vector3> moveTargetList = new List<Vector3>();

        private const int SUMMON_NUM_MAX = 12;

        private Vector3[] summonPos = new Vector3[(int)SUMMON_TARGET.NUM];
        private List<SummonInfo> summonList = new List<SummonInfo>();

        private Vector3 summonEffPos = new Vector3(0.0f, 1.0f, 2.0f);

        [SerializeField]
        private Collider2D rotMagicAttackCollR;
        [SerializeField]
        private Collider2D rotMagicAttackCollL;
        // 終盤のボウンドボール接触判定
        [SerializeField]
        protected GameObject boundHitCollObj;
        private const float boundSpeed = 90;
        private const int boundCount = 20;

        private float botolSpeedRate = 1.5f;

        [SerializeField]
        private int revivalHP = 30;

        private bool is3Way;
        private const float size_x = 2.0f;
        private const float size_y = 6.0f;
        private const float revivalWaitTime = 1.0f;
        private const float summonEnemyWait = 1.0f;
        private const float moveDownSpeed = 2.5f;
        private const float rotSpeedDown = 1.5f;
        private const float moveUpSpeed = 4.5f;
        private const float rotSpeedUp = 3.0f;
        private const float rotColl = 5.0f;

        //行動フェーズ
        private enum ACT_STEP : int
        {
            BEGIN = 0,  // HP100%～50%
            FINAL,      // HP50%～0%
            NUM
        }
        private ACT_STEP actStep;
        private ACT_STEP GetActStep()
        {
            return actStep;
        }
        private bool AddActStep()
        {
            if (actStep + 1 < ACT_STEP.NUM)
            {
                actStep++;
                return true;
            }
            return false;
        }
        private bool IsActStepEnd()
        {
            return actStep + 1 >= ACT_STEP.NUM;
        }

#if true
        //行動状態
        private enum ACT_STATE : int
        {
            NONE = 0,
            IDLE,
            MOVE_SHOT1,
            MOVE_SHOT2,
            SUMMON,
            MOVE,
            BOUND_ATTACK,
            MAGIC,
            ROT_MAGIC,

            NUM,
        }

        // 移動地点
        private enum MOVE_TARGET : int
        {
            LEFT_DOWN = 0,
            LEFT_MIDDLE,
            LEFT_UP,

            CENTER_DOWN,
            CENTER_MIDDLE,
            CENTER_UP,

            RIGHT_DOWN,
            RIGHT_MIDDLE,
            RIGHT_UP,
            ROT_MAGIC_POS_UP,
            ROT_MAGIC_POS_DOWN,

            NUM,

            IDLE = CENTER_MIDDLE,
            START = CENTER_MIDDLE,

            SUMMON = CENTER_UP,

            MAGIC_LEFT = LEFT_DOWN,
            MAGIC_RIGHT = RIGHT_DOWN,
        }

        // 召還地点
        private enum SUMMON_TARGET : int
        {
            LEFT_DOWN = 0,
            LEFT_MIDDLE,
            LEFT_UP,

            CENTER_DOWN,
            CENTER_MIDDLE,
            CENTER_UP,

            RIGHT_DOWN,
            RIGHT_MIDDLE,
            RIGHT_UP,

            POS_0,
            POS_1,
            POS_2,
            POS_3,
            POS_4,
            POS_5,
            POS_6,
            POS_7,
            POS_8,
            POS_9,
            POS_10,
            POS_11,

            NUM,
        }
#endif

        //-----サウンドハンドル等
        private CriAtomExPlayback beamChargeSE;
        private CriAtomExPlayback beamShootSE;
        private EffectObject beamHitL;
        private EffectObject beamHitR;

        private ACT_STATE GetNextAct()
        {
            var step = GetActStep();
            switch (step)
            {
                case ACT_STEP.BEGIN:
                    switch (actState)
                    {
                        case ACT_STATE.IDLE:
                            return ACT_STATE.MOVE_SHOT1;
                        case ACT_STATE.MOVE_SHOT1:
                            return ACT_STATE.BOUND_ATTACK;
                        case ACT_STATE.BOUND_ATTACK:
                            return ACT_STATE.MOVE_SHOT1;
                    }
                    break;
                case ACT_STEP.FINAL:
                    switch (actState)
                    {
                        case ACT_STATE.IDLE:
                            return ACT_STATE.MOVE_SHOT2;
                        case ACT_STATE.MOVE_SHOT2:
                            if (Singleton<EnemyManager>.Instance.GetEnemyNum() >= SUMMON_NUM_MAX)
                            {
                                return ACT_STATE.MAGIC;
                            }
                            return ACT_STATE.SUMMON;
                        case ACT_STATE.SUMMON:
                            return ACT_STATE.MAGIC;
                        case ACT_STATE.MAGIC:
                            return ACT_STATE.ROT_MAGIC;
                    }
                    break;
            }
            return ACT_STATE.IDLE;
        }

        private void SetNextAct()
        {
            SetAct(GetNextAct());
        }
        private void StopAct()
        {
            actState = ACT_STATE.NONE;
            modelParent.localRotation = Quaternion.identity;
            modelParent.localScale = Vector3.one;
            foreach (IEnumerator coMethod in actCoroutineList)
            {
                StopCoroutine(coMethod);
            }
            actCoroutineList.Clear();
            isShotMot = false;
            if (!isCapturedBubble)
            {
                if (coll2dObj)
                {
                    coll2dObj.SetActive(true);
                }
                if (hitCollObj)
                {
                    hitCollObj.SetActive(true);
                }
            }
            else
            {
                if (coll2dObj)
                {
                    coll2dObj.SetActive(false);
                }
                if (hitCollObj)
                {
                    hitCollObj.SetActive(false);
                }
            }
            if (boundHitCollObj)
            {
                boundHitCollObj.SetActive(false);
            }
            isTired = false;
            isDizzy = false;
            isSummon = false;
            isShotMot = false;
            AudioManager.Instance.StopSE(beamChargeSE);
            AudioManager.Instance.StopSE(beamShootSE);
            AudioManager.Instance.StopSE(moveZSE);
        }

        private void SetAct(ACT_STATE _actState)
        {
            StopAct();
            actState = _actState;

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
            switch (actState)
            {
                case ACT_STATE.IDLE:
                    AddActCoroutine(IdleActCoroutine());
                    break;
                case ACT_STATE.MOVE_SHOT1:
                    AddActCoroutine(MoveActCoroutine());
                    AddActCoroutine(ShotActCoroutine(GetShotWait()));
                    break;
                case ACT_STATE.MOVE_SHOT2:
                    AddActCoroutine(Move3WayShotActCoroutine());
                    AddActCoroutine(ShotActCoroutine(GetShotWait()));
                    break;
                case ACT_STATE.BOUND_ATTACK:
                    AddActCoroutine(BoundAttackActCoroutine());
                    break;
                case ACT_STATE.SUMMON:
                    AddActCoroutine(SummonActCoroutine());
                    break;
                case ACT_STATE.MAGIC:
                    AddActCoroutine(MagicActCoroutine());
                    break;
                case ACT_STATE.ROT_MAGIC:
                    AddActCoroutine(RotMagicActCoroutine());
                    break;
                case ACT_STATE.MOVE:
                    AddActCoroutine(MoveActCoroutine());
                    break;
            }
        }

        private void AddActCoroutine(IEnumerator coMethod)
        {
            StartCoroutine(coMethod);
            actCoroutineList.Add(coMethod);
        }
        private void SubActCoroutine(IEnumerator coMethod)
        {
            StopCoroutine(coMethod);
            actCoroutineList.Remove(coMethod);
        }

        private void OnDisable()
        {
            PauseActCoroutine();
        }
        private void OnEnable()
        {
            ResumeActCoroutine();
        }
        private void PauseActCoroutine()
        {
            foreach (IEnumerator coMethod in actCoroutineList.ToArray())
            {
                StopCoroutine(coMethod);
            }
        }
        private void ResumeActCoroutine()
        {
            foreach (IEnumerator coMethod in actCoroutineList.ToArray())
            {
                StartCoroutine(coMethod);
            }
        }

        private new void Start()
        {
            UpdateRotMagicColl(false);
            if (boundHitCollObj)
            {
                boundHitCollObj.SetActive(false);
            }

            InitMoveTarget();
            InitSummonTarget();

            //----基本初期化 
            Init();

            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    UpdateProc();
                })
                .AddTo(gameObject);
        }
        private new void OnDestroy()
        {
            ReturnModel();
            StopAct();
        }

        /// <summary>
        /// アニメーターからのイベント通知を受け取る関数
        /// </summary>
        /// <param name="info"> アニメーションの情報 </param>
        protected override void ModelCtrlListener(AnimationEvent.ActionInfo info)
        {
            switch (info._actionType)
            {
                case AnimationEvent.ACTION_TYPE.ATTACK1:
                    {
                        if (IsEnableShot() == false) break;
                        Vector3 playerDir = Singleton<PlayerManager>.Instance.GetNearPlayerDir(info._transform.position);
                        if (playerDir.sqrMagnitude <= 0.01f)
                        {
                            playerDir = isLeft ? Vector3.left : Vector3.right;
                        }

                        EnemyShotBotol shotBotol = Singleton<EnemyShotManager>.Instance.ShotCreateBotol();
                        if (shotBotol)
                        {
                            shotBotol.Init(hitCollObj, info._transform.position,
                                playerDir,
                                BULLET_KIND.ENEMY_BOTOL);
                            shotBotol.SetPierceS(true);
                            shotBotol.moveSpeed *= botolSpeedRate;
                        }

                        if (is3Way)
                        {
                            shotBotol = Singleton<EnemyShotManager>.Instance.ShotCreateBotol();
                            if (shotBotol)
                            {
                                shotBotol.Init(hitCollObj, info._transform.position,
                                    Quaternion.Euler(0.0f, 0.0f, -30.0f) * playerDir,
                                    BULLET_KIND.ENEMY_BOTOL);
                                shotBotol.SetPierceS(true);
                                shotBotol.moveSpeed *= botolSpeedRate;
                            }
                            shotBotol = Singleton<EnemyShotManager>.Instance.ShotCreateBotol();
                            if (shotBotol)
                            {
                                shotBotol.Init(hitCollObj, info._transform.position,
                                    Quaternion.Euler(0.0f, 0.0f, 30.0f) * playerDir,
                                    BULLET_KIND.ENEMY_BOTOL);
                                shotBotol.SetPierceS(true);
                                shotBotol.moveSpeed *= botolSpeedRate;
                            }
                        }

                        isShotMot = false;
                    }
                    break;
                case AnimationEvent.ACTION_TYPE.ATTACK2:
                    {
                        if (IsEnableShot() && magicAttack)
                        {
                            bool left = Singleton<StageManager>.Instance.GetCenterPos().x < transform.position.x;
                            magicAttack.AttackStart(this.transform.position, info._transform.position, left);
                        }
                        AudioManager.Instance.StopSE(beamChargeSE);
                    }
                    break;
                case AnimationEvent.ACTION_TYPE.ATTACK3:
                    break;
                case AnimationEvent.ACTION_TYPE.ATTACK4:
                    {
                        if (IsEnableShot() == false) break;
                        Vector3 playerAimDir = Singleton<PlayerManager>.Instance.GetNearPlayerAimDir(info._transform.position);
                        if (playerAimDir.sqrMagnitude <= 0.01f)
                        {
                            playerAimDir = isLeft ? Vector3.left : Vector3.right;
                        }

                        {
                            EnemyShotBotol shotBotol = Singleton<EnemyShotManager>.Instance.ShotCreateBotol();
                            if (shotBotol)
                            {
                                shotBotol.Init(hitCollObj, info._transform.position,
                                    playerAimDir,
                                    BULLET_KIND.ENEMY_BOTOL);
                                shotBotol.SetPierceS(true);
                            }
                        }

                        if (is3Way)
                        {
                            {
                                EnemyShotBotol shotBotol = Singleton<EnemyShotManager>.Instance.ShotCreateBotol();
                                if (shotBotol)
                                {
                                    shotBotol.Init(hitCollObj, info._transform.position,
                                        Quaternion.Euler(0.0f, 0.0f, -30.0f) * playerAimDir,
                                        BULLET_KIND.ENEMY_BOTOL);
                                    shotBotol.SetPierceS(true);
                                }
                            }
                            {
                                EnemyShotBotol shotBotol = Singleton<EnemyShotManager>.Instance.ShotCreateBotol();
                                if (shotBotol)
                                {
                                    shotBotol.Init(hitCollObj, info._transform.position,
                                        Quaternion.Euler(0.0f, 0.0f, 30.0f) * playerAimDir,
                                        BULLET_KIND.ENEMY_BOTOL);
                                    shotBotol.SetPierceS(true);
                                }
                            }
                            {
                                EnemyShotBotol shotBotol = Singleton<EnemyShotManager>.Instance.ShotCreateBotol();
                                if (shotBotol)
                                {
                                    shotBotol.Init(hitCollObj, info._transform.position,
                                        Quaternion.Euler(0.0f, 0.0f, -60.0f) * playerAimDir,
                                        BULLET_KIND.ENEMY_BOTOL);
                                    shotBotol.SetPierceS(true);
                                }
                            }
                            {
                                EnemyShotBotol shotBotol = Singleton<EnemyShotManager>.Instance.ShotCreateBotol();
                                if (shotBotol)
                                {
                                    shotBotol.Init(hitCollObj, info._transform.position,
                                        Quaternion.Euler(0.0f, 0.0f, 60.0f) * playerAimDir,
                                        BULLET_KIND.ENEMY_BOTOL);
                                    shotBotol.SetPierceS(true);
                                }
                            }
                        }
                    }
                    break;
                case AnimationEvent.ACTION_TYPE.ATTACK5:
                    break;
                case AnimationEvent.ACTION_TYPE.ATTACK6:
                    if (IsEnableShot())
                    {
                        isSummon = true;
                    }
                    break;
            }
        }

        //移動目標のセット
        private void InitMoveTarget()
        {
            moveRangeLeft = Singleton<StageManager>.Instance.stageMinX + 2.0f;
            moveRangeRight = Singleton<StageManager>.Instance.stageMaxX - 2.0f;
            moveRangeBottom = 1;
            moveRangeTop = Singleton<StageManager>.Instance.stageMaxY - size_y - 3.0f;

            float centerX = (moveRangeLeft + moveRangeRight) * 0.5f;
            float centerY = (moveRangeBottom + moveRangeTop) * 0.5f;

            moveTargetPos[(int)MOVE_TARGET.LEFT_DOWN] = new Vector3(moveRangeLeft, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.LEFT_MIDDLE] = new Vector3(moveRangeLeft + 4, centerY);
            moveTargetPos[(int)MOVE_TARGET.LEFT_UP] = new Vector3(moveRangeLeft + 4, moveRangeTop - 5);

            moveTargetPos[(int)MOVE_TARGET.CENTER_DOWN] = new Vector3(centerX, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.CENTER_MIDDLE] = new Vector3(centerX, centerY);
            moveTargetPos[(int)MOVE_TARGET.CENTER_UP] = new Vector3(centerX, moveRangeTop - 5);

            moveTargetPos[(int)MOVE_TARGET.RIGHT_DOWN] = new Vector3(moveRangeRight, moveRangeBottom);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_MIDDLE] = new Vector3(moveRangeRight - 4, centerY);
            moveTargetPos[(int)MOVE_TARGET.RIGHT_UP] = new Vector3(moveRangeRight - 4, moveRangeTop - 5);

            moveTargetPos[(int)MOVE_TARGET.ROT_MAGIC_POS_DOWN] = new Vector3(centerX, moveRangeBottom + 2);
            moveTargetPos[(int)MOVE_TARGET.ROT_MAGIC_POS_UP] = new Vector3(centerX, moveRangeTop - 3);

            transform.localPosition = moveTargetPos[(int)MOVE_TARGET.IDLE];
        }

        //召喚地点のセット
        private void InitSummonTarget()
        {
            float centerX = (moveRangeLeft + moveRangeRight) * 0.5f;
            float centerY = (moveRangeBottom + moveRangeTop) * 0.5f;

            // 移動と同じ
            summonPos[(int)SUMMON_TARGET.LEFT_DOWN] = new Vector3(moveRangeLeft + 4, moveRangeBottom);
            summonPos[(int)SUMMON_TARGET.LEFT_MIDDLE] = new Vector3(moveRangeLeft + 4, centerY);
            summonPos[(int)SUMMON_TARGET.LEFT_UP] = new Vector3(moveRangeLeft + 4, moveRangeTop - size_y - 2);
            summonPos[(int)SUMMON_TARGET.CENTER_DOWN] = new Vector3(centerX, moveRangeBottom);
            summonPos[(int)SUMMON_TARGET.CENTER_MIDDLE] = new Vector3(centerX, centerY);
            summonPos[(int)SUMMON_TARGET.CENTER_UP] = new Vector3(centerX, moveRangeTop - size_y - 2);
            summonPos[(int)SUMMON_TARGET.RIGHT_DOWN] = new Vector3(moveRangeRight - 4, moveRangeBottom);
            summonPos[(int)SUMMON_TARGET.RIGHT_MIDDLE] = new Vector3(moveRangeRight - 4, centerY);
            summonPos[(int)SUMMON_TARGET.RIGHT_UP] = new Vector3(moveRangeRight - 4, moveRangeTop - size_y - 2);

            summonPos[(int)SUMMON_TARGET.POS_0] = new Vector3(10, 9);
            summonPos[(int)SUMMON_TARGET.POS_1] = new Vector3(20, 9);
            summonPos[(int)SUMMON_TARGET.POS_2] = new Vector3(30, 9);
            summonPos[(int)SUMMON_TARGET.POS_3] = new Vector3(40, 9);
            summonPos[(int)SUMMON_TARGET.POS_4] = new Vector3(4, 14);
            summonPos[(int)SUMMON_TARGET.POS_5] = new Vector3(46, 14);
            summonPos[(int)SUMMON_TARGET.POS_6] = new Vector3(4, 5);
            summonPos[(int)SUMMON_TARGET.POS_7] = new Vector3(46, 5);
            summonPos[(int)SUMMON_TARGET.POS_8] = new Vector3(10, 22);
            summonPos[(int)SUMMON_TARGET.POS_9] = new Vector3(20, 22);
            summonPos[(int)SUMMON_TARGET.POS_10] = new Vector3(30, 22);
            summonPos[(int)SUMMON_TARGET.POS_11] = new Vector3(40, 22);
        }

        //更新
        private void UpdateProc()
        {
            if (this == null)
            {
                return;
            }
            if (isPause) return;

            if (beamHitL && beamHitL.IsPlay())
            {
                Vector3 pos = new Vector3(moveRangeLeft - 2, transform.position.y + 2);
                beamHitL.transform.position = pos;
            }
            if (beamHitR && beamHitR.IsPlay())
            {
                Vector3 pos = new Vector3(moveRangeRight + 2, transform.position.y + 2);
                beamHitR.transform.position = pos;
            }
            var stageStatus = Singleton<StageManager>.Instance.GetState();
            if (stageStatus != StageManager.FSM_STATE.GAME)
            {
                if (moveZSE.status != CriAtomExPlayback.Status.Removed)
                {
                    AudioManager.Instance.StopSE(moveZSE);
                }
            }


            switch (GetState())
            {
                case STATE.ACT_WAIT:
                    {
                        if (IsMotionWait() == false)
                        {
                            UpdateAuraEffect();
                            if (waitTimer > 0)
                            {
                                waitTimer -= Time.deltaTime;
                            }
                            else if (Singleton<PlayerManager>.Instance.IsReady())
                            {
                                SetAct(ACT_STATE.IDLE);
                                isHitMot = true;
                                SetState(STATE.ACT);
                            }
                            if (coll2dObj)
                            {
                                coll2dObj.SetActive(true);
                            }
                            if (hitCollObj)
                            {
                                hitCollObj.SetActive(true);
                            }
                        }

                        //入力OK
                        SetBossReady();
                    }
                    break;
                case STATE.ACT:
                    {
                        ActUpdateBase();

                        if (!isCapturedBubble)
                        {
                            isGround = IsGround();
                            isCeil = IsCeil();
                            SetMotionParam();
                        }
                        else
                        {
                            this.transform.localPosition = Vector3.zero;
                            this.transform.localScale = Vector3.one;
                            this.transform.localRotation = Quaternion.identity;
                            isGround = false;
                            isCeil = false;
                        }
                    }
                    break;

                case STATE.CAPTURE:
                    {
                        StopAct();
                        if (IsMotionWait() == false)
                        {
                            SetState(STATE.CAPTURE_WAIT);
                        }
                    }
                    break;
                case STATE.RELEASE:
                    {
                        StopAct();
                        if (IsMotionWait() == false)
                        {
                            modelCtrl.SetMotionState_Angry(GetAngryLv());
                            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY);
                            SetState(STATE.RELEASE_WAIT);
                        }
                    }
                    break;
                case STATE.RELEASE_WAIT:
                    {
                        if (IsMotionWait() == false)
                        {
                            SetAct(ACT_STATE.IDLE);
                            SetState(STATE.ACT);
                        }
                    }
                    break;

                case STATE.DEAD_ACT:
                    {
                        StopAct();
                        UpdateAuraEffect();

                        SetSpeedDownRate(1.0f);

                        if (coll2dObj)
                        {
                            coll2dObj.SetActive(false);
                        }
                        if (hitCollObj)
                        {
                            hitCollObj.SetActive(false);
                        }

                        if (DeadAct())
                        {
                            // 一段階目終了
                            if (AddActStep())
                            {
                                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.FAKE_START);
                                SetState(STATE.REVIVAL);
                            }
                            else
                            {
                                AudioManager.Instance.StopBGM();
                                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);
                                SetState(STATE.DEAD);
                            }
                        }
                    }
                    break;
                case STATE.DEAD:
                    if (IsMotionWait() == false)
                    {
                        Dead();
                    }
                    break;

                case STATE.REVIVAL:
                    {
                        if (IsMotionWait() == false)
                        {
                            Revival();
                        }
                    }
                    break;

                case STATE.REVIVAL_WAIT:
                    {
                        if (IsMotionWait() == false)
                        {

                            UpdateAuraEffect();
                            if (waitTimer > 0)
                            {
                                waitTimer -= Time.deltaTime;
                            }
                            else
                            {
                                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
                                SetAct(ACT_STATE.IDLE);
                                isHitMot = true;
                                SetState(STATE.ACT);
                            }

                            if (coll2dObj)
                            {
                                coll2dObj.SetActive(true);
                            }
                            if (hitCollObj)
                            {
                                hitCollObj.SetActive(true);
                            }
                        }
                    }
                    break;
            }
        }

        protected override bool DeadAct()
        {
            if (coll2dObj)
            {
                coll2dObj.SetActive(false);
            }
            if (hitCollObj)
            {
                hitCollObj.SetActive(false);
            }

            bool hit = false;
            bool hitY = false;
            if (deadDir.x < 0 && transform.position.x < Singleton<StageManager>.Instance.stageMinX)
            {
                hit = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
                transform.position = new Vector3(Singleton<StageManager>.Instance.stageMinX, transform.position.y, transform.position.z);
                deadDir.x = 1;
                Vector3 effectPos = transform.position + Vector3.left * moveDownSpeed;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }
            else if (deadDir.x > 0 && transform.position.x > Singleton<StageManager>.Instance.stageMaxX)
            {
                hit = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
                transform.position = new Vector3(Singleton<StageManager>.Instance.stageMaxX, transform.position.y, transform.position.z);
                deadDir.x = -1;
                Vector3 effectPos = transform.position + Vector3.right * moveDownSpeed;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }

            if (deadDir.y < 0 && transform.position.y < Singleton<StageManager>.Instance.stageMinY + 1)
            {
                hitY = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
                transform.position = new Vector3(transform.position.x, Singleton<StageManager>.Instance.stageMinY + 3.0f, transform.position.z);
                deadDir.y = 1;
                Vector3 effectPos = transform.position;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);

                if (IsActStepEnd() == false)
                {
                    if (deadBoundsCnt >= 5)
                    {
                        deadDir = deadPos - transform.position;
                        float dist = Vector3.Distance(deadPos, transform.position);
                        deadActSpeed = deadActSpeed > dist / Time.deltaTime ? dist / Time.deltaTime : deadActSpeed;
                        rb.velocity = Vector2.zero;
                        transform.position = new Vector3(transform.position.x, Singleton<StageManager>.Instance.stageMinY + 3.0f,
                            transform.position.z);
                        return true;
                    }
                }
            }
            else if (deadDir.y > 0 && transform.position.y > Singleton<StageManager>.Instance.stageMaxY - 1)
            {
                hitY = true;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.BLOW_BOUND);
                transform.position = new Vector3(transform.position.x, Singleton<StageManager>.Instance.stageMaxY - 1, transform.position.z);
                deadDir.y = -1;
                Vector3 effectPos = transform.position + Vector3.up * 5.0f;
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._019_ENEMY_COLLISION, EffectManager.PLAY_ID.PLAY_ID_1, effectPos, Vector3.zero, Vector3.one, false);
                AudioManager.Instance.PlaySE("SE231", transform.position.x);
            }

            if (IsActStepEnd())
            {
                deadPos = moveTargetPos[(int)MOVE_TARGET.IDLE];
                if (deadBoundsCnt >= 5)
                {
                    deadDir = deadPos - transform.position;
                    float dist = Vector3.Distance(deadPos, transform.position);
                    deadActSpeed = deadActSpeed > dist / Time.deltaTime ? dist / Time.deltaTime : deadActSpeed;
                    if (dist <= 1.0f)
                    {
                        rb.velocity = Vector2.zero;
                        return true;
                    }
                }
            }
            if (hit | hitY)
            {
                deadBoundsCnt++;
            }
            if (rb)
            {
                rb.velocity = deadDir.normalized * deadActSpeed;
            }
            return false;
        }

        // 復活処理
        private void Revival()
        {
            SetMaxHP(revivalHP);
            ResetHP();
            UpdateAuraEffect();

            waitTimer = 1.0f;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.FAKE_END);
            SetState(STATE.REVIVAL_WAIT);
        }


        protected override void SetMotionParam()
        {
            modelCtrl.SetMotionState_VelocityX(rb.velocity.x);
            modelCtrl.SetMotionState_VelocityY(rb.velocity.y);
            modelCtrl.SetMotionState_Ground(false);
            modelCtrl.SetMotionState_Flying(true);

            float rate = GetHPRate();
            if (motionHpRate != rate)
            {
                motionHpRate = rate;
                modelCtrl.SetMotionState_HP(motionHpRate, false);
            }
        }

        //移動系行動----------------------------------------
        //移動系行動----------------------------------------
        private IEnumerator IdleActCoroutine()
        {
            isHitMot = true;

            while (IsMotionWait())
            {
                yield return null;
            }
            if (moveTargetPos.Length <= (int)MOVE_TARGET.IDLE)
            {
                yield return null;
                SetNextAct();
                yield break;
            }
            SetTurn(moveTargetPos[(int)MOVE_TARGET.IDLE]);
            while (IsTurnWait())
            {
                yield return null;
            }

            while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.IDLE], param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }

            SetTurn(moveTargetPos[(int)MOVE_TARGET.IDLE]);
            while (IsTurnWait())
            {
                yield return null;
            }

            SetNextAct();
        }

        private IEnumerator MoveActCoroutine()
        {
            if (moveTargetPos.Length == 0)
            {
                yield return null;
                SetNextAct();
                yield break;
            }
            moveTargetList.Clear();
            if (Singleton<PlayerManager>.Instance.GetNearPlayerDir(this.transform.position).x > 0.0f)
            {
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.IDLE]);

                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.IDLE]);

                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.IDLE]);
            }
            else
            {
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.IDLE]);

                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.IDLE]);

                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.IDLE]);
            }

            bool move = true;
            int targetID = 0;
            if (moveTargetList.Count <= targetID)
            {
                yield return null;
                SetNextAct();
                yield break;
            }

            while ((IsTurnWait() || isShotMot))
            {
                yield return null;
            }

            SetTurn(moveTargetList[targetID]);
            while ((IsTurnWait() || isShotMot))
            {
                yield return null;
            }

            while (move)
            {
                if (moveTargetList.Count <= targetID)
                {
                    yield return null;
                    SetNextAct();
                    yield break;
                }

                if (MoveTarget(moveTargetList[targetID], param.GetWalkSpeed() * GetAngrySpeedRate()))
                {
                    if (++targetID >= moveTargetList.Count)
                    {
                        move = false;
                    }
                    else if (moveTargetList[targetID].x != 0.0f && TargetIsLeft(moveTargetList[targetID]) != isLeft)
                    {
                        while (isShotMot)
                        {
                            yield return null;
                        }
                        if (SetTurn(moveTargetList[targetID]))
                        {
                            while (IsTurnWait() || isShotMot)
                            {
                                yield return null;
                            }
                            if (targetID > 0)
                            {
                                float waitTimer = 0.0f;
                                while (waitTimer < 0.5f)
                                {
                                    waitTimer += Time.deltaTime;
                                    yield return null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    yield return null;
                }
            }

            SetNextAct();
        }

        private IEnumerator Move3WayShotActCoroutine()
        {
            if (moveTargetPos.Length == 0)
            {
                yield return null;
                SetNextAct();
                yield break;
            }
            moveTargetList.Clear();
            if (Singleton<PlayerManager>.Instance.GetNearPlayerDir(this.transform.position).x > 0.0f)
            {
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.IDLE]);

                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.IDLE]);

                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.IDLE]);
            }
            else
            {
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.IDLE]);

                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.RIGHT_UP]);
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.IDLE]);

                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.LEFT_UP]);
                moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.IDLE]);
            }

            bool move = true;
            int targetID = 0;
            if (moveTargetList.Count <= targetID)
            {
                yield return null;
                SetNextAct();
                yield break;
            }

            while ((IsTurnWait() || isShotMot))
            {
                yield return null;
            }

            SetTurn(moveTargetList[targetID]);
            while ((IsTurnWait() || isShotMot))
            {
                yield return null;
            }

            while (move)
            {
                if (moveTargetList.Count <= targetID)
                {
                    yield return null;
                    SetNextAct();
                    yield break;
                }

                if (MoveTarget(moveTargetList[targetID], param.GetWalkSpeed() * GetAngrySpeedRate()))
                {
                    if (++targetID >= moveTargetList.Count)
                    {
                        move = false;
                    }
                    else if (moveTargetList[targetID].x != 0.0f && TargetIsLeft(moveTargetList[targetID]) != isLeft)
                    {
                        while (isShotMot)
                        {
                            yield return null;
                        }
                        if (SetTurn(moveTargetList[targetID]))
                        {
                            while (IsTurnWait() || isShotMot)
                            {
                                yield return null;
                            }
                            isShotMot = true;
                            is3Way = true;
                            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK4);
                            yield return null;
                            while (IsMotionWait())
                            {
                                yield return null;
                            }
                            isShotMot = false;

                            if (targetID > 0)
                            {
                                float waitTimer = 0.0f;
                                while (waitTimer < 0.5f)
                                {
                                    waitTimer += Time.deltaTime;
                                    yield return null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    yield return null;
                }
            }

            SetNextAct();
        }

        //攻撃系行動----------------------------------------
        //攻撃系行動----------------------------------------
        private IEnumerator ShotActCoroutine(float interval)
        {
            bool act = true;
            float waitTimer = 0.0f;
            while (act)
            {
                waitTimer = 0.0f;
                while (waitTimer < interval)
                {
                    waitTimer += Time.deltaTime;
                    yield return null;
                }

                while ((IsTurnWait() || isShotMot))
                {
                    if (isShotMot)
                    {
                        waitTimer = 0.0f;
                        while (waitTimer < interval)
                        {
                            waitTimer += Time.deltaTime;
                            yield return null;
                        }
                    }
                    else
                    {
                        yield return null;
                    }
                }

                isShotMot = true;
                is3Way = false;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);

                while (IsMotionWait())
                {
                    yield return null;
                }
                yield return null;
            }
        }

        private void SummonEnemy(SummonInfo info)
        {
            EnemyObject enemy = Singleton<EnemyManager>.Instance.CreateEnemy(info.pos, info.kind, info.isLeft);
            if (enemy)
            {
                EffectManager.Instance.Play(EffectManager.EFFECT_ID._051_DRUNK_SUMMON, EffectManager.PLAY_ID.PLAY_ID_1, info.pos + summonEffPos, Vector3.zero, Vector3.one, true);
                enemy.SetIsSummon(true);
                enemy.SetStart(1.0f);
            }
        }

        private IEnumerator SummonActCoroutine()
        {
            if (moveTargetPos.Length == 0)
            {
                yield return null;
                SetNextAct();
                yield break;
            }
            float waitTimer = 0.0f;
            moveTargetList.Clear();
            moveTargetList.Add(moveTargetPos[(int)MOVE_TARGET.SUMMON]);
            int targetID = 0;
            if (moveTargetList.Count <= targetID)
            {
                yield return null;
                SetNextAct();
                yield break;
            }

            while ((IsTurnWait() || isShotMot))
            {
                yield return null;
            }

            SetTurn(moveTargetList[targetID]);
            while ((IsTurnWait() || isShotMot))
            {
                yield return null;
            }

            bool move = true;
            while (move)
            {
                if (moveTargetList.Count <= targetID)
                {
                    move = false;
                    yield return null;
                }

                if (MoveTarget(moveTargetList[targetID], param.GetWalkSpeed() * GetAngrySpeedRate()))
                {
                    if (++targetID >= moveTargetList.Count)
                    {
                        move = false;
                    }
                    else if (moveTargetList[targetID].x != 0.0f && TargetIsLeft(moveTargetList[targetID]) != isLeft)
                    {
                        while (isShotMot)
                        {
                            yield return null;
                        }
                        if (SetTurn(moveTargetList[targetID]))
                        {
                            while (IsTurnWait() || isShotMot)
                            {
                                yield return null;
                            }

                            if (targetID > 0)
                            {
                                waitTimer = 0.0f;
                                while (waitTimer < 0.5f)
                                {
                                    waitTimer += Time.deltaTime;
                                    yield return null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    yield return null;
                }
            }


            Vector3 dir = Singleton<PlayerManager>.Instance.GetNearPlayerDir(this.transform.position);
            SetTurn(dir.x < 0);
            while (IsTurnWait())
            {
                yield return null;
            }

            modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT);
            waitTimer = 0.0f;
            while (waitTimer < 0.5f)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            while (IsMotionWait())
            {
                yield return null;
            }

            isSummon = false;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK6);

            int summonNum = SUMMON_NUM_MAX - Singleton<EnemyManager>.Instance.GetEnemyNum();

            summonList.Clear();
            summonList.Add(new SummonInfo(ENEMY_KIND.FLOAT, summonPos[(int)SUMMON_TARGET.POS_0], true));
            summonList.Add(new SummonInfo(ENEMY_KIND.FLOAT_V, summonPos[(int)SUMMON_TARGET.POS_1], false));
            summonList.Add(new SummonInfo(ENEMY_KIND.FLOAT_V, summonPos[(int)SUMMON_TARGET.POS_2], true));
            summonList.Add(new SummonInfo(ENEMY_KIND.FLOAT, summonPos[(int)SUMMON_TARGET.POS_3], false));

            summonList.Add(new SummonInfo(ENEMY_KIND.DRUNK_B, summonPos[(int)SUMMON_TARGET.POS_4], false));
            summonList.Add(new SummonInfo(ENEMY_KIND.DRUNK_B, summonPos[(int)SUMMON_TARGET.POS_5], true));
            summonList.Add(new SummonInfo(ENEMY_KIND.DRUNK_B, summonPos[(int)SUMMON_TARGET.POS_6], false));
            summonList.Add(new SummonInfo(ENEMY_KIND.DRUNK_B, summonPos[(int)SUMMON_TARGET.POS_7], true));

            summonList.Add(new SummonInfo(ENEMY_KIND.DRUNK_S, summonPos[(int)SUMMON_TARGET.POS_8], false));
            summonList.Add(new SummonInfo(ENEMY_KIND.DRUNK_S, summonPos[(int)SUMMON_TARGET.POS_9], true));
            summonList.Add(new SummonInfo(ENEMY_KIND.DRUNK_S, summonPos[(int)SUMMON_TARGET.POS_10], false));
            summonList.Add(new SummonInfo(ENEMY_KIND.DRUNK_S, summonPos[(int)SUMMON_TARGET.POS_11], true));

            int summonID = 0;

            bool summon = true;

            while (isSummon == false)
            {
                yield return null;
            }

            while (summon)
            {
                if (summonID >= summonNum)
                {
                    summon = false;
                    yield return null;
                }
                else if (summonList.Count <= summonID)
                {
                    summon = false;
                    yield return null;
                }
                else
                {
                    SummonEnemy(summonList[summonID]);
                    if (++summonID >= summonList.Count)
                    {
                        summon = false;
                    }
                }
                yield return null;
            }

            while (IsMotionWait())
            {
                yield return null;
            }

            waitTimer = 0.0f;
            while (waitTimer < 0.5f)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            SetNextAct();
        }

        //1段目攻撃
        private IEnumerator BoundAttackActCoroutine()
        {
            //センターに移動
            SetTurn(moveTargetPos[(int)MOVE_TARGET.IDLE]);
            while (IsTurnWait())
            {
                yield return null;
            }
            while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.IDLE], param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }

            // 上マップ跳ね返り！
            isHitMot = false;

            // プレイヤーの方向に向けて
            Vector3 dir = Singleton<PlayerManager>.Instance.GetNearPlayerDir(this.transform.position);
            SetTurn(dir.x < 0);
            while (IsTurnWait())
            {
                yield return null;
            }
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK3);
            modelCtrl.SetMotionState_Face(dir.x > 0 ? ModelController.FACE.HRIGHT : ModelController.FACE.HLEFT);

            if (coll2dObj)
            {
                coll2dObj.SetActive(false);
            }
            if (hitCollObj)
            {
                hitCollObj.SetActive(false);
            }
            float posZ = modelParent.localPosition.z;
            while (!MovePosZ(posZ, 5.0f, 2.0f, 1.0f))
            {
                yield return null;
            }
            while (IsMotionWait())
            {
                yield return null;
            }
            float waitTimer = 0.0f;
            while (waitTimer < tiredWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK3);

            while (IsMotionWait())
            {
                yield return null;
            }
            modelCtrl.SetMotionState_Face(dir.x > 0 ? ModelController.FACE.HRIGHT : ModelController.FACE.HLEFT);

            //モーションが終わったらダッシュ速度で常に上下を歩く
            float speed = boundSpeed * GetAngrySpeedRate();

            //壁に当たったら跳ね返り
            int count = 0;
            bool move = true;
            bool moveZ = true;

            while (move)
            {
                if (moveZ && MovePosZ(5.0f, posZ, 0.5f, 1.0f))
                {
                    // Zを戻し、コリジョン付け替え
                    if (coll2dObj)
                    {
                        coll2dObj.SetActive(true);
                    }
                    if (hitCollObj)
                    {
                        hitCollObj.SetActive(false);
                    }
                    if (boundHitCollObj)
                    {
                        boundHitCollObj.SetActive(true);
                    }
                    moveZ = false;
                }

                if (dir == Vector3.zero)
                {
                    dir = Vector3.up;
                }

                if (MoveDir(dir, speed) && moveZ == false)
                {
                    // 足りない時も考慮してnずらす
                    if (++count > boundCount)
                    {
                        if (IsPosOutOfMoveTop(dir * speed))
                        {
                            // 最後に下へ
                            move = false;
                            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_UP);
                            break;
                        }
                    }
                    // 壁に当たったのでバウンドさせる
                    if (IsPosOutOfMoveTop(dir * speed))
                    {
                        dir = new Vector3(dir.x > 0 ? Mathf.Abs(dir.y) : -Mathf.Abs(dir.y), -dir.y);
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_UP);
                    }
                    else if (IsPosOutOfMoveBottom(dir * speed))
                    {
                        dir = new Vector3(dir.x > 0 ? Mathf.Abs(dir.y) : -Mathf.Abs(dir.y), -dir.y);
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_DOWN);
                    }
                    else if (IsPosOutOfMoveLeft(dir * speed))
                    {
                        dir = new Vector3(-dir.x, dir.y > 0 ? Mathf.Abs(dir.x) : -Mathf.Abs(dir.x));
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_LEFT);
                    }
                    else if (IsPosOutOfMoveRight(dir * speed))
                    {
                        dir = new Vector3(-dir.x, dir.y > 0 ? Mathf.Abs(dir.x) : -Mathf.Abs(dir.x));
                        modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.HIT_RIGHT);
                    }

                    AudioManager.Instance.PlaySE("SE38", transform.position.x);

                    modelCtrl.SetMotionState_Face(dir.x > 0 ? ModelController.FACE.HRIGHT : ModelController.FACE.HLEFT);

                    waitTimer = 0.0f;
                    while (waitTimer < 0.1f)
                    {
                        waitTimer += Time.deltaTime;
                        yield return null;
                    }
                }

                yield return null;
            }

            waitTimer = 0.0f;
            while (waitTimer < 0.1f)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            if (coll2dObj)
            {
                coll2dObj.SetActive(true);
            }
            if (hitCollObj)
            {
                hitCollObj.SetActive(true);
            }
            if (boundHitCollObj)
            {
                boundHitCollObj.SetActive(false);
            }

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK3);

            while (IsMotionWait())
            {
                yield return null;
            }

            isHitMot = true;

            isDizzy = true;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DIZZY);
            while (!MoveDir(Vector3.down, param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }
            AudioManager.Instance.PlaySE("SE234", transform.position.x);

            waitTimer = 0.0f;
            while (waitTimer < dizzyWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }
            isDizzy = false;

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
            SetTurn(moveTargetPos[(int)MOVE_TARGET.IDLE]);
            while (IsTurnWait())
            {
                yield return null;
            }

            while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.IDLE], param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }

            SetNextAct();
        }

        //魔法撃ち
        private IEnumerator MagicActCoroutine()
        {
            Vector3 dir = Singleton<PlayerManager>.Instance.GetNearPlayerDir(this.transform.position);
            Vector3 target = moveTargetPos[(int)(dir.x < 0 ? MOVE_TARGET.MAGIC_LEFT : MOVE_TARGET.MAGIC_RIGHT)];
            SetTurn(target);
            while (IsTurnWait())
            {
                yield return null;
            }

            while (!MoveTarget(target, param.GetWalkSpeed()))
            {
                yield return null;
            }

            SetTurn(Singleton<StageManager>.Instance.GetCenterPos());

            while (IsTurnWait())
            {
                yield return null;
            }
            // ターンが終わってから振り向く処理が入らないようにする
            isHitMot = false;

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK2);
            beamChargeSE = AudioManager.Instance.PlaySE("SE236");

            float waitTimer = 0.0f;
            while (waitTimer < tiredWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            while (IsMotionWait())
            {
                yield return null;
            }

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK2);
            yield return null; //まず1フレームほど待つ

            while (IsMotionWait())
            {
                yield return null;
            }

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK2);

            while (IsMotionWait())
            {
                yield return null;
            }

            isHitMot = true;

            isTired = true;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TIRED);
            waitTimer = 0.0f;
            while (waitTimer < tiredWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            isTired = false;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);


            SetNextAct();
        }


        //回転魔法攻撃
        private IEnumerator RotMagicActCoroutine()
        {
            SetTurn(moveTargetPos[(int)MOVE_TARGET.CENTER_UP]);
            while (IsTurnWait())
            {
                yield return null;
            }

            while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.CENTER_UP], param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }

            isHitMot = false;
            // プレイヤーの方向に向けて
            Vector3 dir = Singleton<PlayerManager>.Instance.GetNearPlayerDir(this.transform.position);
            SetTurn(dir.x < 0);
            while (IsTurnWait())
            {
                yield return null;
            }

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK5);
            beamChargeSE = AudioManager.Instance.PlaySE("SE236");
            modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT);

            while (IsMotionWait())
            {
                yield return null;
            }

            float waitTimer = 0.0f;
            while (waitTimer < tiredWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK5);

            waitTimer = 0.0f;
            while (waitTimer < 0.68f)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }

            AudioManager.Instance.StopSE(beamChargeSE);
            beamShootSE = AudioManager.Instance.PlaySE("SE237");

            while (IsMotionWait())
            {
                yield return null;
            }

            float _rotSpeed = 0.0f;

            float t = 0.0f;
            float addTime = 0.5f;

            while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.ROT_MAGIC_POS_DOWN], moveDownSpeed * GetAngrySpeedRate()))
            {
                t += (1.0f / addTime) * Time.deltaTime;
                _rotSpeed = Mathf.Lerp(0.0f, rotSpeedDown, t);
                modelParent.Rotate(Vector3.up * _rotSpeed);
                UpdateRotMagicColl(true);
                yield return null;
            }

            while (GetTwistAroundAxis(Quaternion.Euler(0.0f, 45.0f, 0.0f), modelParent.localRotation, Vector3.up) > rotColl)
            {
                modelParent.Rotate(Vector3.up * _rotSpeed);
                UpdateRotMagicColl(true);
                yield return null;
            }
            _rotSpeed = 0.0f;
            t = 0.0f;
            addTime = 0.5f;

            while (_rotSpeed < 0.1f)
            {
                t += (1.0f / addTime) * Time.deltaTime;
                _rotSpeed = Mathf.Lerp(rotSpeedDown, 0.0f, t);
                modelParent.Rotate(Vector3.up * _rotSpeed);
                UpdateRotMagicColl(true);
                yield return null;
            }

            _rotSpeed = 0.0f;
            t = 0.0f;
            addTime = 0.5f;

            while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.ROT_MAGIC_POS_UP], moveUpSpeed * GetAngrySpeedRate()))
            {
                t += (1.0f / addTime) * Time.deltaTime;
                _rotSpeed = Mathf.Lerp(0.0f, rotSpeedUp, t);
                modelParent.Rotate(Vector3.down * _rotSpeed);
                UpdateRotMagicColl(true);

                yield return null;
            }

            while (GetTwistAroundAxis(Quaternion.Euler(0.0f, 45.0f, 0.0f), modelParent.localRotation, Vector3.up) > rotColl)
            {
                modelParent.Rotate(Vector3.down * rotSpeedUp);
                UpdateRotMagicColl(true);
                yield return null;
            }
            _rotSpeed = 0.0f;
            t = 0.0f;
            addTime = 0.5f;
            while (_rotSpeed < 0.1f)
            {
                t += (1.0f / addTime) * Time.deltaTime;
                _rotSpeed = Mathf.Lerp(rotSpeedUp, 0.0f, t);
                modelParent.Rotate(Vector3.up * _rotSpeed);
                UpdateRotMagicColl(true);
                yield return null;
            }

            UpdateRotMagicColl(false);
            AudioManager.Instance.StopSE(beamShootSE);
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.POST_ATTACK5);

            while (IsMotionWait())
            {
                yield return null;
            }

            isHitMot = true;

            isDizzy = true;
            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DIZZY);

            while (GetTwistAroundAxis(Quaternion.Euler(0.0f, 0.0f, 0.0f), modelParent.localRotation, Vector3.up) > 5)
            {
                modelParent.Rotate(Vector3.down * rotSpeedDown);
                UpdateRotMagicColl(true);
                yield return null;
            }
            modelParent.localRotation = Quaternion.identity;

            while (!MoveDir(Vector3.down, param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }
            waitTimer = 0.0f;
            while (waitTimer < dizzyWait)
            {
                waitTimer += Time.deltaTime;
                yield return null;
            }
            isDizzy = false;

            modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
            SetTurn(moveTargetPos[(int)MOVE_TARGET.IDLE]);
            while (IsTurnWait())
            {
                yield return null;
            }

            while (!MoveTarget(moveTargetPos[(int)MOVE_TARGET.IDLE], param.GetWalkSpeed() * GetAngrySpeedRate()))
            {
                yield return null;
            }

            SetNextAct();
        }

        // 回転攻撃の当たり判定
        private void UpdateRotMagicColl(bool tf)
        {
            if (tf)
            {
                rotMagicAttackCollR.enabled = false;
                rotMagicAttackCollL.enabled = false;
                var r = GetTwistAroundAxis(Quaternion.Euler(0.0f, 270.0f, 0.0f), modelParent.localRotation, Vector3.up);
                var l = GetTwistAroundAxis(Quaternion.Euler(0.0f, boundSpeed, 0.0f), modelParent.localRotation, Vector3.up);
                if (r < rotColl || l < rotColl)
                {
                    rotMagicAttackCollR.enabled = true;
                    rotMagicAttackCollL.enabled = true;
                    Vector3 posL = new Vector3(moveRangeLeft - 2, transform.position.y + 2);
                    Vector3 posR = new Vector3(moveRangeRight + 2, transform.position.y + 2);
                    if (beamHitL == null || beamHitL.IsPlay() == false)
                    {
                        beamHitL = EffectManager.Instance.Play(EffectManager.EFFECT_ID._078_DRUNK_BEAM_HIT, EffectManager.PLAY_ID.PLAY_ID_1, posL, new Vector3(0.0f, 0.0f, 0.0f), Vector3.one, false);
                    }
                    if (beamHitR == null || beamHitR.IsPlay() == false)
                    {
                        beamHitR = EffectManager.Instance.Play(EffectManager.EFFECT_ID._078_DRUNK_BEAM_HIT, EffectManager.PLAY_ID.PLAY_ID_1, posR, new Vector3(0.0f, 0.0f, 0.0f), Vector3.one, false);
                    }
                }
            }
            else
            {
                rotMagicAttackCollR.enabled = false;
                rotMagicAttackCollL.enabled = false;
            }
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.attachedRigidbody == null)
            {
                return;
            }
            IHitAttackEnemy hit = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (hit != null)
            {
                hit.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
            }
        }
        private void OnTriggerStay2D(Collider2D col)
        {
            if (col.attachedRigidbody == null)
            {
                return;
            }
            IHitAttackEnemy _hit = col.attachedRigidbody.gameObject.GetComponent<IHitAttackEnemy>();
            if (_hit != null)
            {
                _hit.HitEnemyAttack(col.attachedRigidbody.transform.position - transform.position, DEATH_KIND.NORMAL);
            }
        }

        void IPausableObject.Pause()
        {
            if (isPause) return;
            isPause = true;
        }

        void IPausableObject.Resume()
        {
            if (isPause == false) return;
            isPause = false;
        }
    }   //class
}   //namespace BB
