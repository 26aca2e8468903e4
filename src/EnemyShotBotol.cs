/*
 * Makes an enemy bottle shot that appears slightly in front, stays still for MoveWaitTime while
 * playing a sound once, then travels. Init sets the wait. UpdateProc runs the base checks and then
 * the same wait-and-move logic as FixedUpdate, so the timer is counted down in both places.
 */
using UnityEngine;

namespace LORNEREX
{
    public class EnemyShotBotol : EnemyShot
    {
        // 初期化
        public override void Init(GameObject shooter, Vector3 pos, Vector2 shotDir, BULLET_KIND _modelKind, ModelController parentModel = null, float size = 1.0f, float coliSize = 1.0f)
        {
            callSE = false;

            // Depth 2.0 is used in place of the caller's z.
            Vector3 summonEffPos = new Vector3(pos.x, pos.y, 2.0f);

            base.Init(shooter, summonEffPos, shotDir, _modelKind, parentModel, 1.0f, 1.0f);

            // The wait begins at its full length on each use of the pooled shot.
            moveWaitTimer = MoveWaitTime;
            bulletParent.localScale = Vector3.one;
        }

        protected override void UpdateProc()
        {
            // 基本行動
            base.UpdateProc();

            // 画面外に出たら消去(貫通、バリアチェック)
            if (!isPierceS && IsHitBlock())
            {
                ShotEnd();
            }

            if (rb.simulated)
            {
                if (moveWaitTimer > 0.0f)
                {
                    rb.velocity = Vector2.zero;
                    moveWaitTimer -= Time.deltaTime;

                    // callSE is cleared in Init, so the sound plays on the first waiting frame of
                    // each use only.
                    if (!callSE)
                    {
                        AudioManager.Instance.PlaySE("SE203", transform.position.x);
                    }
                    callSE = true;
                    return;
                }

                // Velocity is set here each frame as well as in the inherited FixedUpdate.
                rb.velocity = isEnd ? Vector2.zero : moveSpeed * PlayerManager.Instance.GetSpeedDownRate();
            }
        }
    }
}
