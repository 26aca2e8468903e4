/*
 * Pages through credit entries, one GameObject per page, with pad 1: left and right move between
 * pages and update the page counter, and Enter or Cancel return to the settings screen. The page
 * count comes from the infoPages array in Init. With SetPageEnd(true), Enter and Cancel are
 * ignored and right on the last page is the only way back to the settings screen.
 */
using UnityEngine;


namespace LORNEREX
{
    public class CreditUI : UIPartController
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI titleTxt = null;
        [SerializeField]
        private TMPro.TextMeshProUGUI infoTxt = null;
        [SerializeField]
        private TMPro.TextMeshProUGUI pageNowTxt = null;
        [SerializeField]
        private TMPro.TextMeshProUGUI pageMaxTxt = null;
        [SerializeField]
        private GameObject[] infoPages = null;
        [SerializeField]
        private Animation buttonCursorAnimL = null;
        [SerializeField]
        private Animation buttonCursorAnimR = null;

        private int pageNo;
        private int pageMax;
        private bool isPageEnd;

        // ページ番号セッター
        public void SetPageNo(int no)
        {
            pageNo = no;
            // The counter is one-based, so index 0 shows as 1.
            pageNowTxt.SetCharNonAlloc(pageNo + 1, zeroPadding: false);
        }
        // ページ最大値セッター（ページ欄の配列から取得）
        public void SetPageMax()
        {
            // The maximum is the number of page objects, unless SetPageMax(int) sets another
            // value.
            SetPageMax(infoPages.Length);
        }
        // ページ最大値セッター
        public void SetPageMax(int max)
        {
            pageMax = max;
            pageMaxTxt.SetText(pageMax.ToString());
        }
        //　最終ページから先に進むとスタッフロール終了
        public void SetPageEnd(bool tf)
        {
            isPageEnd = tf;
        }

        public void SetTitleTxt(string str)
        {
            titleTxt.text = str;
        }

        private void Awake()
        {
            Init();
        }

        public override void Init()
        {
            pageNo = 0;
            // pageNo is already 0 here, so only the first page is active before the counters are
            // written.
            SetInfoTxt();
            SetPageMax();
            SetPageNo(0);
        }


        private bool IsEndPage()
        {
            // Also true with no pages: pageMax 0 gives a limit of -1, and 0 >= -1.
            return pageNo >= pageMax - 1 ? true : false;
        }
        private void AddPage()
        {
            // Clamped to the last page: with pageMax 3 the index goes 0, 1, 2 and stays at 2.
            pageNo = pageNo < pageMax - 1 ? pageNo + 1 : pageMax - 1;
            SetInfoTxt();
            if (buttonCursorAnimR)
            {
                buttonCursorAnimR.Play();
            }
        }
        private void SubPage()
        {
            // Clamped at 0, so left on the first page keeps the index but still plays the sound
            // and cursor animation.
            pageNo = pageNo > 0 ? pageNo - 1 : 0;
            SetInfoTxt();
            if (buttonCursorAnimL)
            {
                buttonCursorAnimL.Play();
            }
        }

        private void SetInfoTxt()
        {
            // Out-of-range indexes leave the active page and counter unchanged.
            if(pageNo < 0 || pageNo >= infoPages.Length)
            {
                return;
            }

            for(int i = 0; i < infoPages.Length; i++)
            {
                // Only the page object at pageNo stays active.
                infoPages[i].SetActive(i == pageNo);
            }

            pageNowTxt.SetCharNonAlloc(pageNo + 1, zeroPadding: false);
        }


        /// <summary>
        /// Attaches under parent, stretched to fill it with unit scale; page state is left as it
        /// is.
        /// </summary>
        public void Init(Transform parent)
        {
            GetComponent<RectTransform>().SetParent(parent);
            GetComponent<RectTransform>().offsetMin = Vector2.zero;
            GetComponent<RectTransform>().offsetMax = Vector2.zero;
            GetComponent<RectTransform>().localScale = Vector3.one;
        }


        private void Update()
        {
            AnimatorStateUpdate();

            if (!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU))
            {
                return;
            }

            if (IsIdle())
            {
                if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1, false))
                {
                    // With isPageEnd set, the key is consumed without leaving.
                    if (!isPageEnd)
                    {
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                        SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.SETTING, SettingUIManager.OPEN_SCENE.MAP);
                    }
                    return;
                }
                else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1, false))
                {
                    if (!isPageEnd)
                    {
                        AudioManager.Instance.PlaySE(UI_SE.RETURN);
                        SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.SETTING, SettingUIManager.OPEN_SCENE.MAP);
                    }
                    return;
                }

                if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1, false))
                {
                    // On the last page with isPageEnd set, right leaves without a sound; otherwise
                    // it advances, which on the last page without isPageEnd keeps the index in
                    // place.
                    if (IsEndPage() && isPageEnd)
                    {
                        SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.SETTING, SettingUIManager.OPEN_SCENE.MAP);
                        return;
                    }
                    else {
                        AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                        AddPage();
                    }
                }
                else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1, false))
                {
                    AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                    SubPage();
                }
            }
        }

    }
}
