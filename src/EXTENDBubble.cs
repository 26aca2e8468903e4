using UnityEngine;
namespace LORNEREX
{
    /////////////////////////// <summary>
    /// EXTENDバブル
    /// </summary>
    public class EXTENDBubble : BubbleBase
    {
        private EXTEND_KIND extendKind;

        /////////////////////////// <summary>
        /// 種類のセット
        /// </summary>
        public void SetExtendKind(EXTEND_KIND kind)
        {
            extendKind = kind;
        }

        /////////////////////////// <summary>
        /// ブレイク時の攻撃
        /// </summary>
        protected override void BreakAttack(bool isLeft)
        {
            // Bursting this bubble grants one life and reports the extend pickup to the stage.
            Singleton<PlayerManager>.Instance.AddLife();
            // The stage and the trail effect both use extendKind from SetExtendKind.
            Singleton<StageManager>.Instance.ExtendGet(extendKind, true, true);

            if (EffectManager.Instance)
            {
                EffectManager.Instance.PlayExtendTrail(transform.position, extendKind);
            }
        }
    }
}
