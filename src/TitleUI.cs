/*
 * Title screen controller. It shows the version text from a Resources text asset and wraps the
 * title menu's open, hide and decided-button calls.
 */
using UnityEngine;
using TMPro;

namespace LORNEREX
{
    // -------------------------------------
    // タイトルUI管理用
    // -------------------------------------
    public class TitleUI : UIPartController
    {
        [SerializeField]
        TextMeshProUGUI verTxt = null;

        [SerializeField]
        TitleMenuUI menuUI = null;

        /// <summary>
        /// Returns false when no menu is assigned, the opposite of the system UI hide queries.
        /// </summary>
        public bool IsHideMenu()
        {
            if (menuUI == null)
            {
                return false;
            }

            return menuUI.IsHide();
        }

        /// <summary>
        /// true calls Open on the menu; false calls SetHide instead.
        /// </summary>
        public void SetOpenMenu(bool tf = true)
        {
            if (menuUI)
            {
                if (tf)
                {
                    menuUI.Open();
                }
                else
                {
                    menuUI.SetHide();
                }
            }
        }

        public TitleMenuUI.BUTTON_KIND GetDecideButton()
        {
            if (menuUI == null)
            {
                // NUM stands for "no button" when the menu is missing.
                return TitleMenuUI.BUTTON_KIND.NUM;
            }

            return menuUI.GetDecideButton();
        }

        public override void Init()
        {
            if (verTxt)
            {
                // バージョンの文字を変更
                verTxt.text = "";
                // The text is cleared first, then replaced by the DispVersion asset's contents, or
                // by an error string when the asset cannot be loaded.
                TextAsset textAsset = Resources.Load("DispVersion", typeof(TextAsset)) as TextAsset;
                if (textAsset)
                {
                    verTxt.text = textAsset.text;
                }
                else
                {
                    verTxt.text = "version error!!";
                }
            }
        }
    }
}
