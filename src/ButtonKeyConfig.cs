/*
 * Shows the icon of the key currently bound to one configurable action for one player pad. The
 * object registers itself with GlobalData in Awake and unregisters in OnDestroy, and UpdateConfig
 * refreshes its icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
    /// <summary>
    /// ボタンキーコンフィグのメニューの説明
    /// </summary>
    public class ButtonKeyConfig : MonoBehaviour
    {
        [SerializeField]
        private Image button;

        [SerializeField]
        private InputManager.PadID padID = InputManager.PadID.PAD_1;
        [SerializeField]
        private BUTTON_CONFIG settingButton;
        private void Awake()
        {
            GlobalData.Instance.RegisteKeyGuideList(this);
        }
        private void OnDestroy()
        {
            GlobalData.Instance.RemoveKeyGuideList(this);
        }

        private void Start()
        {
            UpdateConfig();
        }

        public void UpdateConfig()
        {
            InputManager.PadID id = InputManager.Instance.GetControllerType(padID);
            // PadID.NUM means no controller is assigned to this player, so the icon is left
            // unchanged.
            if (id == InputManager.PadID.NUM)
            {
                return;
            }
            InputManager.PadType type = InputManager.Instance.GetPadType(id);
            int index = GlobalData.Instance.saveData.param.keyconfigSettings[(int)padID].GetKeyConfigIndex(type, (int)settingButton);

            button.sprite = InputManager.Instance.keyIconImages.GetSpriteIcon(type, index);
        }

    }
}
