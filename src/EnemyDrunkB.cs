/*
 * Enemy that fires a short beam, either standing still and turning toward the player or walking
 * along the floor. A shot goes through a windup (PRE_ATTACK2 with shotPreTimer) and then the
 * ATTACK2 motion. The ATTACK2 animation event starts a 0.05 second wait and plays an effect; when
 * the wait ends, the beam object shows for 0.1 seconds and recovery and delay are set. ActBeam
 * shows the beam only while beamTimer is positive, the state is ACT and the enemy isn't captured.
 * Act runs Move, then Shot, every frame.
 */
using UnityEngine;

namespace LORNEREX
{
    /////////////////////////// <summary>
    /// 酔っ払い（大）クラス
    /// </summary>
    public class EnemyDrunkB : EnemyObject
    {
        [SerializeField]
        private bool isWalk;
        [SerializeField]
        private GameObject beamObj;
        /// <summary>
        /// Beam timing: the wait after the animation event, then how long the beam stays visible.
        /// </summary>
        private const float beamWaitTime = 0.05f;
        private float beamWaitTimer;
        private const float beamTime = 0.1f;
        private float beamTimer;

        /////////////////////////// <summary>
        /// 構築
        /// </summary>
        protected override void Init()
        {
            // Zeroed timers make ActBeam hide the beam object at start.
            beamTimer = 0;
            beamWaitTimer = 0;
            ActBeam();
        }

        /////////////////////////// <summary>
        /// ビーム動作
        /// </summary>
        private void ActBeam()
        {
            // Leaving ACT or being captured cancels any pending or showing beam.
            if (GetState() != STATE.ACT
                || isCapturedBubble)
            {
                beamTimer = 0;
                beamWaitTimer = 0;
            }

            if (beamObj)
            {
                beamObj.SetActive(beamTimer > 0 && GetState() == STATE.ACT && !isCapturedBubble);
                // Rotation 0 when facing left and 180 when facing right.
                beamObj.transform.localRotation = Quaternion.Euler(0, isLeft ? 0 : 180, 0);
            }

            // Counts down after visibility is set, so a 0.1 second beam stays on for about 6
            // frames at 60 fps.
            if (beamTimer > 0)
            {
                beamTimer -= Time.deltaTime;
            }
        }

        /////////////////////////// <summary>
        /// モデルコントローラーのリスナー
        /// </summary>
        protected override void ModelCtrlListener(AnimationEvent.ActionInfo info)
        {
            AnimationEvent.ACTION_TYPE type = info._actionType;

            switch (type)
            {
                case AnimationEvent.ACTION_TYPE.ATTACK2:
                    // When IsEnableShot fails, no beam wait starts and no effect plays.
                    if (IsEnableShot())
                    {
                        beamWaitTimer = beamWaitTime;
                        EffectManager.Instance.Play(
                            EffectManager.EFFECT_ID._034_CHBDRU_BEAM,
                            EffectManager.PLAY_ID.PLAY_ID_1,
                            info._transform.position,
                            isLeft ? new Vector3(0, 90) : new Vector3(0, -90),
                            Vector3.one
                        );
                    }
                    break;
            }
        }

        /////////////////////////// <summary>
        /// 動作
        /// </summary>
        protected override void Act()
        {
            Move();
            Shot();
        }

        /////////////////////////// <summary>
        /// 移動
        /// </summary>
        protected override void Move()
        {
            // Horizontal speed is always 0; while grounded and outside every shot phase, a
            // non-walker only turns and a walker walks.
            speedX = 0;
            if ((isGround))
            {
                speedX = 0;
                if (!IsShotWait() && !IsShotPreWait() && !IsShotEndWait())
                {
                    if (!isWalk)
                    {
                        // 歩きしゃがみであっても、警戒中は振り向く
                        TurnNearPlayer(true);
                    }
                    else
                    {
                        WalkFloor();
                    }
                }
            }

            // Non-walkers have no vertical motion. Walkers gain gravity while falling, capped at
            // minus the jump speed, e.g. gravity 16 and speed 8 reach -8 after 0.5 seconds.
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
            // 振り向き中は攻撃できない
            if (IsTurnWait())
            {
                // Returns before ActBeam, so the beam timer doesn't count down while turning.
                return;
            }

            // 怯んでいるときは攻撃しない
            if (modelCtrl.GetFace() == ModelController.FACE.FRONT)
            {
                // Also returns before ActBeam.
                TurnNearPlayer(true);
                return;
            }

            // 攻撃終了後の隙が残っている場合の処理
            if (IsShotEndWait())
            {
                // Recovery drains by speedUpRate alone, not by the full speed rate.
                shotEndTimer -= Time.deltaTime * param.speedUpRate;
            }

            // Beam wait uses unscaled time; while it runs, the else-if keeps the shot delay from
            // draining.
            if (beamWaitTimer > 0)
            {
                beamWaitTimer -= Time.deltaTime;
                if (beamWaitTimer <= 0)
                {
                    beamWaitTimer = 0;
                    // The beam starts, then recovery and delay are set in that order.
                    beamTimer = beamTime;
                    SetShotEndWait();
                    SetShotWait();
                }
            }
            // 攻撃後のディレイの処理
            else if (shotTimer > 0)
            {
                // 攻撃前モーション中は、待機カウント消費しない
                if (!IsShotPreWait())
                {
                    // Delay drains by speedUpRate, paused during the windup.
                    shotTimer -= Time.deltaTime * param.speedUpRate;
                }
                if (shotTimer <= 0)
                {
                    // ディレイが終わったら、攻撃動作を抜ける
                    shotTimer = 0;
                }
            }

            // ビームの処理
            ActBeam();

            // 攻撃終了後の隙の処理
            if (IsShotEndWait())
            {
                // ActBeam has already run above, so a showing beam keeps counting down during
                // recovery.
                return;
            }

            // 攻撃後のディレイ中は次の攻撃を始めない
            if (shotTimer > 0)
            {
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
                    // The windup has ended: the attack motion plays and a delay is set; the
                    // animation event later starts the beam.
                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK2);
                    shotPreTimer = 0;
                    isShotPreWait = false;
                    // ディレイをセット
                    SetShotWait();
                    return;
                }
            }
            else
            {
                // 攻撃前モーション開始
                TurnNearPlayer(true);
                // With no windup running this starts one, so the next windup begins as soon as
                // recovery and the delay end.
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.PRE_ATTACK2);
                // The windup starts after turning toward the player, so the shot faces them.
                SetShotPreWait();
            }
        }

        /////////////////////////// <summary>
        /// 射撃がキャンセルされたとき
        /// </summary>
        protected override void ShotCansel()
        {
            // ビームをオフ
            if (beamObj)
            {
                // Hides the beam and keeps its rotation the same as ActBeam would set it.
                beamObj.SetActive(false);
                beamObj.transform.localRotation = Quaternion.Euler(0, isLeft ? 0 : 180, 0);
            }
        }

    }

}
