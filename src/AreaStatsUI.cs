/*
 * Fills an area's stats panel from GlobalData: the hi score text, the extend icons, the star icons
 * and a "new" marker. Awake shows area 0, and callers pass other areas to Init(int). The
 * parameterless Init does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX {
    public class AreaStatsUI : UIPartController {

        #region 公開変数

        #endregion

        #region フィールド

        [SerializeField]
        TextMeshProUGUI HiScoreTxt;
        [SerializeField]
        Image[] ExtendImgs;
        [SerializeField]
        Image[] StarImgs;
        [SerializeField]
        Image NewImg;

        #endregion

        #region 公開メソッド

        /// <summary>
        /// 起動時処理。
        /// </summary>
        void Awake() {
            // Until a caller picks an area, the panel shows area 0.
            Init(0);
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        public override void Init() {
        }
        /// <summary>
        /// 初期化。
        /// </summary>
        /// <param name="areaNo">対象エリアID</param>
        public void Init(int areaNo) {
            // Without GlobalData, every widget keeps its old state.
            if (!GlobalData.Instance) {
                return;
            }
            HiScoreTxt.SetText((GlobalData.Instance) ? GlobalData.Instance.GetHIScore(areaNo).ToString("N0", GlobalData.Instance.GetCulture()) : "0");
            for (EXTEND_KIND e = EXTEND_KIND.E_0; e < EXTEND_KIND.NUM; e++) {
                // Extend kinds beyond the icon array are skipped, so a shorter array is allowed.
                if (ExtendImgs.Length > (int)e) { 
                    ExtendImgs[(int)e].enabled = GlobalData.Instance.IsExtendGet(areaNo, e);
                }
            }
            int num = GlobalData.Instance.GetAreaStarNum(areaNo);
            for (int i = 0; i < StarImgs.Length; ++i) {
                // Lights the first num stars. For example, num 2 lights indices 0 and 1.
                StarImgs[i].enabled = ((i + 1) <= num);
            }
            // The marker follows GlobalData's new-area flag for this area.
            NewImg.enabled = GlobalData.Instance.IsNewArea(areaNo);
        }

        #endregion

        #region 非公開メソッド

        #endregion
    }
}
