/*
 * Shows one of three area-info panels and the area-name image for an area number. Awake and the
 * parameterless Init both reapply the stored number, and Init(int) stores the new one. The
 * CHALLENGE and ORIGINAL menu IDs pick their own panels, and any other number shows the normal
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX {
    public class AreaInfoUI : UIPartController {

        #region 公開変数

        #endregion

        #region フィールド

        /// <summary>
        /// エリアNo.。
        /// </summary>
        int areaNo = -1;

        [SerializeField]
        GameObject areaInfoObj;
        [SerializeField]
        GameObject originalAreaInfoObj;
        [SerializeField]
        GameObject challengeAreaInfoObj;
        
        [SerializeField]
        Image AreaNameImage;

        #endregion

        #region 公開メソッド

        private void Awake() {
            // areaNo starts at -1, so the first call shows the normal panel and the name sprite
            // for area 0.
            Init(areaNo);
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        public override void Init() {
            // Reapplies the last number passed to Init(int), or -1 if there was none.
            Init(areaNo);
        }

        public void Init(int no)
        {
            // Every branch sets all three panels, so only the selected one stays active.
            if (no == (int)UI_MAINMENU_ID.CHALLENGE)
            {
                areaInfoObj.SetActive(false);
                originalAreaInfoObj.SetActive(false);
                challengeAreaInfoObj.SetActive(true);
            }
            else if( no == (int)UI_MAINMENU_ID.ORIGINAL)
            {
                areaInfoObj.SetActive(false);
                originalAreaInfoObj.SetActive(true);
                challengeAreaInfoObj.SetActive(false);
            } else
            {
                areaInfoObj.SetActive(true);
                originalAreaInfoObj.SetActive(false);
                challengeAreaInfoObj.SetActive(false);
            }

            // The panel is chosen from the raw number before clamping, so -1 still counts as a
            // normal area, and only its sprite lookup uses 0.
            areaNo = no;
            if (areaNo < 0) {
                areaNo = 0;
            }
            // With no GlobalData instance or no image assigned, the panels still switch but the
            // sprite keeps its old value.
            if (GlobalData.Instance && AreaNameImage) { 
                AreaNameImage.sprite = GlobalData.Instance.GetAreaNameSprite(areaNo);
            }
        }

        #endregion

        #region 非公開メソッド

        #endregion
    }
}
