using UnityEngine;

namespace LORNEREX
{
    /// <summary>
    /// Ranking ボタンコントローラー
    /// </summary>
    [ExecuteInEditMode]
    public class RankingButtonController1 : UIButtonController
    {
        // 初期化
        private void Awake()
        {
 
            // アニメータ取得
            animator = GetComponent<Animator>();

            // ボタンのオン
            SetEnable(true, true);

        }

        // 初期化
        public override void Init()
        {
            // ボタンのオン
            SetEnable(true,true);
        }
    }
}
