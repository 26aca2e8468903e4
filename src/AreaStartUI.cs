/*
 * Runs the area-start banner. Open activates the object, sets the area-name image from the current
 * area in GlobalData, and fires the animator's "Open" trigger. IsOpen reports whether layer 0 is
 * in the "UIOpen" state. Awake caches the Animator on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX {
    public class AreaStartUI : MonoBehaviour {

        #region 公開変数

        #endregion

        #region フィールド

        [SerializeField]
        Image AreaNoImage;

        #endregion

        #region ローカル変数

        /// <summary>
        /// アニメーター。
        /// </summary>
        Animator animator;

        #endregion

        #region 公開メソッド

        /// <summary>
        /// 起動UI演出のオープン開始。
        /// </summary>
        public void Open() {
            this.gameObject.SetActive(true);
            // Init runs before the trigger, so the sprite is set before the opening animation
            // plays.
            Init();
            if (animator) {
                animator.SetTrigger("Open");
            }
        }

        /// <summary>
        /// 起動UI演出のオープン状態を取得。
        /// </summary>
        /// <returns></returns>
        public bool IsOpen() {
            if (this.gameObject.activeSelf && animator) {
                // Reports false while the animator is still moving toward UIOpen, as well as after
                // it leaves that state.
                return animator.GetCurrentAnimatorStateInfo(0).IsName("UIOpen");
            }
            return false;
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        public void Init() {

            // Without GlobalData, the sprite keeps its old value.
            if (GlobalData.Instance == null) {
                return;
            }

            int areaNo = GlobalData.Instance.GetAreaID();

            // For the ORIGINAL and EDIT menu IDs, and for negative IDs, the sprite is left
            // unchanged.
            if (areaNo == (int)UI_MAINMENU_ID.ORIGINAL || areaNo == (int)UI_MAINMENU_ID.EDIT || areaNo < 0) {
                return;
            }

            if(GlobalData.Instance && AreaNoImage)
            {
                AreaNoImage.sprite = GlobalData.Instance.GetAreaNameSprite(areaNo);
            }
        }

        #endregion

        #region 非公開メソッド

        /// <summary>
        /// 起動時処理。
        /// </summary>
        private void Awake() {

            if (!animator) {
                // An Animator that is already set is kept, and a missing one leaves animator null,
                // so Open and IsOpen skip it.
                animator = GetComponent<Animator>();
            }
        }

        #endregion
    }
}
