/*
 * Shows or hides a controller button guide (image, button and text objects) from InputManager's
 * button setting menu flag, redrawing only when that flag changes. While the settings UI has the
 * button setting menu open, the guide is hidden.
 */
using UnityEngine;

using UnityEngine.UI;

namespace LORNEREX
{
    public class ControllerButtonUI : MonoBehaviour
    {

        [SerializeField]
        private Image GuideImage = null;
        [SerializeField]
        private GameObject ButtonObject = null;
        [SerializeField]
        private GameObject TextObject = null;
        private bool OldFlag;

        // Start is called before the first frame update
        void Start()
        {
            var Temp = InputManager.Instance.IsButtonSettingMenu();
            UpdateDisp(Temp);
            // OldFlag starts true, so a false flag counts as a change on the first Update.
            OldFlag = true;
        }

        // Update is called once per frame
        void Update()
        {
            if(!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU))
            {
                UpdateDisp(false);
                // Forcing OldFlag false makes a true flag count as a change once the menu closes,
                // so the guide comes back.
                OldFlag = false;
                return;
            }

            var Temp = InputManager.Instance.IsButtonSettingMenu();
            if (OldFlag != Temp)
            {
                // When IsButtonSettingMenuDisp reports true, the guide is shown whatever the new
                // flag is.
                if (!InputManager.Instance.IsButtonSettingMenuDisp())
                {
                    UpdateDisp(Temp);
                }
                else
                {
                    UpdateDisp(true);
                }
            }
            OldFlag = Temp;
        }

        private void UpdateDisp(bool _disp)
        {
            GuideImage.enabled = _disp;
            ButtonObject.SetActive(_disp);
            TextObject.SetActive(_disp);
        }

        
    }
}
