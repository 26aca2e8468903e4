/*
 * Hosts the workshop tabs and keeps one of them active: Start and Init reset to the first tab, and
 * R1 and L1 step through the tabs with wraparound. Update does nothing while the panel is not
 * idle, while a select window is open, or while any tab is typing or fetching. Otherwise cancel
 * deactivates every tab and switches the edit-mode UI to returnUIMode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
namespace LORNEREX
{
    public class EditWorkshopUI : UIPartController
    {
        /// <summary>
        /// UIのモード
        /// 入力する時のUIを設定（元ネタはステージ保存時の入力部分）
        /// </summary>
        [SerializeField]
        private StageEditModeUIManager.UI_MODE enterUIMode = StageEditModeUIManager.UI_MODE.WORKSHOP;
        /// <summary>
        /// UIのモード
        /// 入力が終わった時に戻るUI
        /// </summary>
        [SerializeField]
        private StageEditModeUIManager.UI_MODE returnUIMode = StageEditModeUIManager.UI_MODE.SETTING_MENU;

        [SerializeField]
        private List<EditWorkshopTabObj> tabList = new List<EditWorkshopTabObj>();
         /// <summary>
         /// Index into tabList of the tab currently shown.
         /// </summary>
         private int activeTab;
        // Start is called before the first frame update
        void Start()
        {
            activeTab = 0;
            TabUpdete();
        }
        public override void Init()
        {
            base.Init();
            activeTab = 0;
            TabUpdete();
        }
        // Update is called once per frame
        void Update()
        {
            if (!IsIdle())
            {
                return;
            }
            // ウィンドウが出ている間は何もしない
            if (!SystemUIManager.Instance.IsHideSelectWindow())
            {
                return;
            }
            // ステージ情報を取得中なら何もしない
            foreach (var c in tabList)
            {
                // テキスト入力中は入力を受け付けない
                if (c.isTextInput)
                {
                    // One typing or fetching tab is enough to block both cancel and tab switching.
                    return;
                }
                if (c.IsGetItems())
                {
                    return;
                }
            }

            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
            {
                // UIを閉じる
                foreach (var c in tabList)
                {
                    // Every tab is deactivated before the mode switch.
                    c.SetActive(false);
                }
                AudioManager.Instance.PlaySE(UI_SE.CANCEL);
                // 終了時の遷移先
                StageEditModeUIManager.Instance.SetMode(returnUIMode);
            }
            else
            {
                ChangeTab();
            }

        }

        private void ChangeTab()
        {
            // Example with 3 tabs: R1 on tab 2 wraps to 0, and L1 on tab 0 wraps to 2.
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                activeTab++;
                if (activeTab >= tabList.Count)
                {
                    activeTab = 0;
                }
                TabUpdete();
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                activeTab--;
                if (activeTab < 0)
                {
                    activeTab = tabList.Count - 1;
                }
                TabUpdete();
            }
        }

        private void TabUpdete()
        {
            for (int i = 0; i < tabList.Count; i++)
            {
                // Every tab gets its state, so the old one hides and the new one activates (the
                // evaluation tab queues a fetch then); null entries are skipped.
                tabList[i]?.SetActive(i == activeTab);
            }
        }
    }
}
