/*
 * Shows or hides the difficulty-change button when the screen initializes, depending on whether
 * GlobalData reports hard mode as open.
 */
using UnityEngine;

namespace LORNEREX {
    /// <summary>
    /// 各エリアのコントロール情報。
    /// （テスト難易度変更ボタンの表示/非表示のみ。）
    /// </summary>
    public class AreaCtrlInfoSubUI : UIPartController {

        #region 公開変数

        #endregion

        #region フィールド

        /// <summary>
        /// 難易度変更ステータスボタン。
        /// </summary>
        [SerializeField]
        GameObject changeDifficulty;

        #endregion

        #region 公開メソッド

        /// <summary>
        /// 初期化実行。
        /// </summary>
        public override void Init() {
            // If no button is assigned, Init does nothing.
            if (changeDifficulty) {
                changeDifficulty.SetActive(GlobalData.Instance.IsHardModeOpen());
            }
        }

        #endregion

        #region 非公開メソッド

        #endregion
    }
}
