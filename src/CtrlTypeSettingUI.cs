/*
 * Lets each player choose a control type with left and right on that player's own pad, storing the
 * choice in GlobalData at once and moving that player's cursor above the matching type image.
 * Enter or Cancel on pad 1 returns to the basic settings screen. Init reads each player's saved
 * type so the cursors start on it.
 */
using UnityEngine;

namespace LORNEREX
{
    public class CtrlTypeSettingUI : UIPartController
    {
        [SerializeField]
        private RectTransform[] cursor = null;
        [SerializeField]
        private RectTransform[] typeImage = null;

        private void Awake()
        {
            Init();
        }

        public override void Init()
        {
            for (PLAYER_CTRL pl = PLAYER_CTRL.PL_1; pl < PLAYER_CTRL.NUM; ++pl)
            {
                SetTypeCursor(pl, GlobalData.Instance.GetCtrlType(pl));
            }
        }

        private void Update()
        {
            AnimatorStateUpdate();

            if (IsIdle())
            {
                // メニューから抜ける処理
                if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1, false))
                {
                    AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                    // No return follows, so left and right input on the same frame is still
                    // applied after the mode change request.
                    SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.BASIC_SETTING, SettingUIManager.OPEN_SCENE.DEFAULT);
                }
                else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1, false))
                {
                    AudioManager.Instance.PlaySE(UI_SE.RETURN);
                    SettingUIManager.Instance.SetMode(SettingUIManager.UI_MODE.BASIC_SETTING, SettingUIManager.OPEN_SCENE.DEFAULT);
                }

                // プレイヤー毎に処理
                for (PLAYER_CTRL pl = PLAYER_CTRL.PL_1; pl < PLAYER_CTRL.NUM; ++pl)
                {
                    if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.RIGHT, pl))
                    {
                        AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);

                        var gl = GlobalData.Instance.GetCtrlType(pl);

                        // Wraps at the end: one past the last type equals NUM, so it goes back to
                        // TYPE_A.
                        gl += 1;
                        if (gl >= CTRL_TYPE.NUM)
                        {
                            gl = CTRL_TYPE.TYPE_A;
                        }
                        GlobalData.Instance.SetCtrlType(pl, gl);
                        SetTypeCursor(pl, gl);
                    }
                    else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.LEFT, pl))
                    {
                        AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);

                        var gl = GlobalData.Instance.GetCtrlType(pl);

                        gl -= 1;
                        // Stepping below zero wraps to TYPE_B.
                        if (gl < 0)
                        {
                            gl = CTRL_TYPE.TYPE_B;
                        }
                        GlobalData.Instance.SetCtrlType(pl, gl);
                        SetTypeCursor(pl, gl);
                    }
                }
            }
        }

        private void SetTypeCursor(PLAYER_CTRL pl, CTRL_TYPE type)
        {
            // Only x changes: the cursor takes the type image's world x and keeps its own y.
            cursor[(int)pl].position = new Vector3(typeImage[(int)type].position.x, cursor[(int)pl].position.y);
        }
    }
}
