/*
 * Enemy that throws bottles, standing or walking along the floor. A throw faces the nearest player
 * and plays a windup motion chosen by facing (PRE_ATTACK1 or PRE_ATTACK3). When shotPreTimer runs
 * out, the throw motion plays, and its animation event spawns a bottle aimed at the nearest player
 * and sets recovery and delay. Act runs Shot before Move, so Move sees this frame's shot phases.
 * Walkers walk only while no shot phase is active.
 */
using UnityEngine;

namespace LORNEREX
{
    /////////////////////////// <summary>
    /// 酔っ払い（小）クラス
    /// </summary>
    public class EnemyDrunkS : EnemyObject
    {
        [SerializeField]
        private bool isWalk;

        /////////////////////////// <summary>
        /// モデルコントローラーのリスナー
        /// </summary>
        protected override void ModelCtrlListener(AnimationEvent.ActionInfo info)
        {
            AnimationEvent.ACTION_TYPE type = info._actionType;

            switch (type)
            {
                case AnimationEvent.ACTION_TYPE.ATTACK1:
                case AnimationEvent.ACTION_TYPE.ATTACK3:
                    // Recovery and delay below are set whether or not IsEnableShot passes, so a
                    // blocked throw still costs a full cycle.
                    if (IsEnableShot())
                    {
                        Vector3 aimAngle = Singleton<PlayerManager>.Instance.GetNearPlayerAimDir(info._transform.position);
                        // A squared length of 0.01 or less means a length of 0.1 or less; such an
                        // aim falls back to straight along the facing direction.
                        if (aimAngle.sqrMagnitude <= 0.01f)
                        {
                            aimAngle = isLeft ? Vector3.left : Vector3.right;
                        }

                        EnemyShotBotol shot = Singleton<EnemyShotManager>.Instance.ShotCreateBotol();
                        if (shot)
                        {
                            // The bottle starts 2 units below the animation event's transform,
                            // with its rotation reset.
                            Vector3 pos = new Vector3(info._transform.position.x, info._transform.position.y - 2, info._transform.position.z);
                            shot.Init(hitCollObj, pos, aimAngle, BULLET_KIND.ENEMY_BOTOL);
                            shot.SetPierceS(true);
                            shot.transform.localRotation = Quaternion.identity;
                        }
                    }

                    // 攻撃が終了した
                    SetShotEndWait();
                    // 次の攻撃までにタイムラグ
                    SetShotWait();
                    break;
            }
        }

        /////////////////////////// <summary>
        /// 動作
        /// </summary>
        protected override void Act()
        {
            Shot();
            Move();
        }

        /////////////////////////// <summary>
        /// 移動
        /// </summary>
        protected override void Move()
        {
            speedX = 0;
            if ((isGround))
            {
                speedX = 0;
                // Walks only while grounded, set as a walker, and outside every shot phase.
                if (!IsShotEndWait() && !IsShotWait() && !IsShotPreWait() && isWalk)
                {
                    WalkFloor();
                }
            }
            // Same gravity rule as the large variant: no vertical motion for non-walkers, and a
            // capped fall for walkers.
            if (!isWalk)
            {
                speedY = 0;
            }
            else if (IsFall())
            {
                speedY -= param.GetJumpGravity() * Time.deltaTime;
                if (speedY < -param.GetJumpSpeedY())
                {
                    speedY = -param.GetJumpSpeedY();
                }
            }
            rb.velocity = new Vector2(speedX, speedY);

            SetMotionParam();
        }

        /////////////////////////// <summary>
        /// 射撃
        /// </summary>
        protected override void Shot()
        {
            // 攻撃終了後の隙が残っている場合の処理
            if (IsShotEndWait())
            {
                shotEndTimer -= Time.deltaTime * param.speedUpRate;

                // Re-checked after draining, so on the frame recovery runs out the method goes on
                // instead of returning.
                if(IsShotEndWait())
                {
                    return; 
                }
            }

            // 待機モーションでのディレイ　処理
            if (shotTimer > 0)
            {
                // 攻撃前モーション中は、待機カウント消費しない
                if (!IsShotPreWait())
                {
                    // Delay drains by speedUpRate, paused during the windup; the method returns
                    // while the delay is still positive.
                    shotTimer -= Time.deltaTime * param.speedUpRate;
                }
                if (shotTimer <= 0)
                {
                    // ディレイが終わったら、攻撃動作を抜ける
                    shotTimer = 0;
                }
                else
                {
                    return;
                }
            }

            // 振り向き中は攻撃できない
            if (IsTurnWait())
            {
                // Turning blocks both a new windup and windup progress.
                return;
            }

            //攻撃の構え中かどうか
            if (IsShotPreWait())
            {
                //攻撃の構え中
                shotPreTimer -= Time.deltaTime * param.speedUpRate;
                //モーションセット
                if (shotPreTimer <= 0)
                {
                    // At the end of the windup the throw motion (ATTACK1/ATTACK3) plays and a new
                    // delay is set.
                    modelCtrl.SetMotionTrigger(isLeft ? ModelController.MOTION_TRIGGER.ATTACK1 : ModelController.MOTION_TRIGGER.ATTACK3);
                    shotPreTimer = 0;
                    // The windup flag clears; the next throw waits for the delay set here and then
                    // for the recovery and delay set by the animation event.
                    isShotPreWait = false;
                    // ディレイをセット
                    SetShotWait();
                    return;
                }
            }
            else
            {
                // Faces the nearest player before the windup motion, and the windup begins on the
                // same frame.
                SetLeftNearPlayer();
                modelCtrl.SetMotionTrigger(isLeft ? ModelController.MOTION_TRIGGER.PRE_ATTACK1 : ModelController.MOTION_TRIGGER.PRE_ATTACK3);

                // 攻撃前モーション開始
                SetShotPreWait();
            }

        }
    }

}
