/*
 * Makes a tooth shot that scales its model by mdlSize and its collider by coliSize after the base
 * setup.
 */
using UnityEngine;

namespace LORNEREX
{
    public class EnemyShotTooth : EnemyShot
    {
        // 初期化
        public override void Init(GameObject shooter, Vector3 pos, Vector2 shotDir, BULLET_KIND _modelKind, ModelController parentModel = null, float mdlSize = 2.0f, float coliSize = 1.0f)
        {
            callSE = false;

            base.Init(shooter, pos, shotDir, _modelKind, parentModel, 1.0f, 1.0f);
            moveWaitTimer = 0.0f;

            bulletParent.localScale = Vector3.one * mdlSize;
            coll2d.transform.localScale = Vector3.one * coliSize;
        }
    }
}
