/*
 * Shows a window whose title sprite, info text and button caption are set by the caller, then
 * waits for the first pad's Enter or Cancel. Update polls input only while the button-setting menu
 * is hidden and the part is idle, and it keeps the single button selected until input comes. On
 * input it plays a sound, stores the choice in decideState, closes and calls
 * UndoIsButtonSettingMenu. The caller reads the result with GetDecideState and resets it with
 * ResetDecideState or an Init overload, since Update never clears it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX
{
    public class AchievementWindowUI : UIPartController
    {
        /// <summary>
        /// Both sprite arrays are indexed by the current LANGUAGE cast to int, so each needs an
        /// entry for every language the game can report.
        /// </summary>
        [SerializeField]
        [NamedArray(typeof(LANGUAGE))]
        private Sprite[] albumSprites = new Sprite[15];
        [SerializeField]
        [NamedArray(typeof(LANGUAGE))]
        private Sprite[] hardSprites = new Sprite[15];

        [SerializeField]
        private Image titleImg = null;

        [SerializeField]
        private TranslationTMP infoTMP = null;
        
        [SerializeField]
        private TranslationTMP buttonTMP = null;
        
        [SerializeField]
        private UIButtonController button = null;
      
        public enum DECIDE_STATE
        {
            NONE = 0,
            DECIDE,
            CANSEL,
            NUM,
        }
        
        /// <summary>
        /// NONE means no answer yet; DECIDE or CANSEL persists after input until reset.
        /// </summary>
        private DECIDE_STATE decideState = DECIDE_STATE.NONE;
        public DECIDE_STATE GetDecideState()
        {
            return decideState;
        }
        
        public void ResetDecideState()
        {
            decideState = DECIDE_STATE.NONE;
        }
        
        public void SetTitleImage(bool isHard,bool dispTitle = true)
        {
            // With isHard true and language index 3 this uses hardSprites[3]; dispTitle false
            // still assigns the sprite but hides the image.
            titleImg.sprite = (isHard)? hardSprites[(int)GlobalData.Instance.GetLanguage()] : albumSprites[(int)GlobalData.Instance.GetLanguage()];
            titleImg.enabled = dispTitle;
        }
        public void SetInfoTxt(int id)
        {
            infoTMP.SetTextID( id );
        }
        public void SetInfoTxt(string str)
        {
            infoTMP.SetText( str );
        }

        public void SetButtonTxt(int id)
        {
            buttonTMP.SetTextID(id);
        }
        public void SetButtonTxt(string str)
        {
            buttonTMP.SetText(str);
        }

        /// <summary>
        /// Update calls this every idle frame without input, so the button keeps focus and its
        /// cursor while the window waits.
        /// </summary>
        public void SetButton()
        {
            button.Select();
            button.SetActiveCursor(true);
        }

        private void Awake()
        {
            Init();

        }

        public override void Init()
        {
            decideState = DECIDE_STATE.NONE;
        }

        public override void Init(Transform parent)
        {
            // Reparents while keeping the world position, then zeroes both offsets so the rect
            // fills its anchor area, and resets the scale that reparenting may have changed.
            GetComponent<RectTransform>().SetParent(parent, true);
            GetComponent<RectTransform>().offsetMin = Vector2.zero;
            GetComponent<RectTransform>().offsetMax = Vector2.zero;
            GetComponent<RectTransform>().localScale = Vector3.one;        
            decideState = DECIDE_STATE.NONE;
        }

        private void Update()
        {
            // Input is ignored while the button-setting menu is open, so keys pressed there do not
            // answer this window.
            if(!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU))
                return;

            if(!IsIdle())
                return;

            if(InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                decideState = DECIDE_STATE.DECIDE;
                Close();
                InputManager.Instance.UndoIsButtonSettingMenu();
            }
            else if(InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.CANCEL);
                decideState = DECIDE_STATE.CANSEL;
                Close();
                InputManager.Instance.UndoIsButtonSettingMenu();
            }
            else
            {
                SetButton();
            }
        }
    }
}
