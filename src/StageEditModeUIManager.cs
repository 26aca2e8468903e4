/*
 * Runs the editor's UI panels as one mode machine. Every SetMode call except ALL first closes all
 * panels through CloseAllUI. It then opens the panels that the chosen UI_MODE needs, each through
 * Init followed by Open, and records the mode. IsSetModeWait reports whether the current mode's
 * panels are still moving, and Update ignores input until they settle. Init must run before the
 * lookups: it fits the object into its parent, hides everything, stores the five data tables and
 * numbers the save entries. The other methods forward table lookups, panel commands and
 * control-icon commands, or report panel states.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace LORNEREX
{
    /// <summary>
    /// ExecuteInEditMode is a Unity attribute that makes Update also run in the Unity editor
    /// outside play mode, so the input check there can fire while editing the scene.
    /// </summary>
    [ExecuteInEditMode]
    public class StageEditModeUIManager : Singleton<StageEditModeUIManager>
    {
        /// <summary>
        /// Screen states passed to SetMode. Each value other than ALL and NUM picks a fixed set of
        /// panels to show. ALL opens every panel. NUM has no case in SetMode.
        /// </summary>
        public enum UI_MODE
        {
            HIDE,
            MENU,
            IMAGE,
            BLOCK,
            WIND,
            PLAYER,
            ENEMY,
            FOOD,
            TIME,
            SETTING_MENU,
            SAVE,
            LOAD,
            MANUAL,
            PLAY,
            EDIT,
            BASIC_SETTING,
            CTRLTYPE_SETTING,
            BUTTON_SETTING,
            VIDEO_SETTING,
            WORKSHOP,
            /// <summary>
            /// Opens every panel without closing any first, and IsSetModeWait waits until every
            /// panel is idle.
            /// </summary>
            ALL,
            NUM,
        }
			
        /// <summary>
        /// One value per panel this class drives. NONE is 0 and NUM is last, so the loops that run
        /// from NONE up to NUM (excluding NUM) visit every panel once, plus NONE, which each query
        /// answers with true and Open and Close ignore.
        /// </summary>
        public enum UI_KIND
		{
            NONE=0,
            MENU,
            IMAGE,
            CTRL_INFO,
            EDIT_CTRL_INFO,
            RETURN_CTRL_INFO,
            BLOCK,
            ENEMY,
            WIND,
            TIME,
            SETTING_MENU,
            SAVE,
            LOAD,
            MANUAL,
            BASIC_SETTING,
            CTRLTYPE_SETTING,
            BUTTON_SETTING,
            VIDEO_SETTING,
            WORKSHOP,
            PLAYER_ENTRY,
            NUM,
		}

		/// <summary>
		/// Outcome of the player entry panel as reported by GetResultPlayerEntry. NONE means that
		/// no outcome is known yet.
		/// </summary>
		public enum RESULT
		{
			NONE,
			DECIDE,
			CANSEL,
			NUM,
		}

        /// <summary>
        /// Current mode, written only at the end of SetMode. Before the first SetMode call it holds
        /// HIDE, the enum's first value.
        /// </summary>
        UI_MODE UIMode;

        [SerializeField]
        private UICamera _UIEntrycamera;

        [SerializeField]
        CtrlIconObj ctrlIcon;

        [SerializeField]
        StageEditModeMenuUI menuUI;

        /// <summary>
        /// The three control-info strips are separate panels, and modes combine them differently:
        /// for example, EDIT opens EDIT_CTRL_INFO, while IMAGE opens CTRL_INFO and
        /// RETURN_CTRL_INFO.
        /// </summary>
        [SerializeField]
        UIPartController ctrlInfoUI;
        [SerializeField]
        UIPartController editCtrlInfoUI;
        [SerializeField]
        UIPartController returnCtrlInfoUI;

        [SerializeField]
        EditTabUI selectImageUI;
        [SerializeField]
        EditTabUI selectBlockUI;
        [SerializeField]
        EditTabUI selectEnemyUI;
        [SerializeField]
        EditWindSelectObj selectWindUI;

        [SerializeField]
        UIPartController settingTimeUI;

        [SerializeField]
        UIPartController settingUI;
        [SerializeField]
        UIPartController saveUI;
        [SerializeField]
        BasicSettingMenuUI basicSettingUI;
        [SerializeField]
        CtrlTypeSettingUI ctrlTypeSettingUI;
        [SerializeField]
        ButtonSettingUI buttonSettingUI;
        [SerializeField]
        VideoSettingUI videoSettingUI;
        [SerializeField]
        EditWorkshopUI workshopUI;

        /// <summary>
        /// The save and load windows differ from saveUI and loadUI. These two only receive icon
        /// refresh requests, while saveUI and loadUI are what SetMode opens and closes.
        /// </summary>
        [SerializeField]
        EditSelectSaveWindow saveWindow;
        [SerializeField]
        UIPartController loadUI;
        [SerializeField]
        EditSelectSaveWindow loadWindow;
        [SerializeField]
        PlayManualUI manualUI;

        [SerializeField]
        PlayerEntryUI playerEntryUI;

        /// <summary>
        /// Data tables stay null until Init assigns them, and each lookup below then returns null
        /// instead of failing.
        /// </summary>
        public EditImageDataTbl editImageDataTbl;
        public EditBlockDataTbl editBlockDataTbl;
        public EditEnemyDataTbl editEnemyDataTbl;
        public EditWindDataTbl editWindDataTbl;
        public EditSaveDataTbl editSaveDataTbl;

        /// <summary>
        /// Flag that other code sets and reads through SetReturnTitle and IsReturnTitle. Nothing in
        /// this class acts on it.
        /// </summary>
        bool isReturnTitle = false;
        public UI_MODE GetUIMode()
		{
            return UIMode;
		}

        public UICamera UIEntrycamera() { return _UIEntrycamera;}

        /// <summary>
        /// Passes the id to the save window when that reference is not null. Note that ?. checks
        /// only for a real null reference and does not treat a destroyed Unity object as missing.
        /// </summary>
        public void RefreshSaveDataIcon(int id)
        {
            saveWindow?.GetIconDataList(id);
        }

        public void RefreshLoadDataIcon(int id)
        {
            loadWindow?.GetIconDataList(id);
        }

        public void SetPageEnd(bool tf)
        {
            manualUI?.SetPageEnd(tf);
        }

        public EditImageData GetEditImageData(int id)
        {
            return editImageDataTbl?.GetData(id);
        }
        public EditBlockData GetEditBlockData(int id)
        {
            return editBlockDataTbl?.GetData(id);
        }
        public EditEnemyData GetEditEnemyData(int id)
        {
            return editEnemyDataTbl?.GetData(id);
        }
        public EditWindData GetEditWindData(int id)
        {
            return editWindDataTbl?.GetData(id);
        }
        /// <summary>
        /// Looks up the wind entry for a direction and power pair. GetWindDataNone below is this
        /// lookup with both set to NONE.
        /// </summary>
        public EditWindData GetWindData(DIR dir, EditWindData.WindPower power)
        {
            return editWindDataTbl?.GetData(dir, power);
        }
        public EditWindData GetWindDataNone()
        {
            return editWindDataTbl?.GetData(DIR.NONE, EditWindData.WindPower.NONE);
        }
        /// <summary>
        /// Builds a new list holding each entry's iconData in the order the table returns them for
        /// the given tab. The result is null when the matching table is unassigned, when the table
        /// returns null, or when the icon kind matches none of the four cases. An empty table list
        /// yields an empty result list, not null.
        /// </summary>
        public List<EditIconData> GetEditIconDataList(EditIconData.ICON_KIND icon, EditIconData.TAB_KIND tab)
        {
            switch (icon)
            {
            case EditIconData.ICON_KIND.IMAGE:
                {
                    List<EditImageData> list = editImageDataTbl?.GetDataList(tab);
                    if (list != null)
                    {
                        List<EditIconData> retList = new List<EditIconData>();
                        foreach ( var d in list )
                        {
                            retList.Add(d.iconData);
                        }
                        return retList;
                    }
                }
                // Falls out to the final return null when the table or its list was null.
                break;

            case EditIconData.ICON_KIND.BLOCK:
                {
                    List<EditBlockData> list = editBlockDataTbl?.GetDataList(tab);
                    if (list != null)
                    {
                        List<EditIconData> retList = new List<EditIconData>();
                        foreach (var d in list)
                        {
                            retList.Add(d.iconData);
                        }
                        return retList;
                    }
                }
                break;

            case EditIconData.ICON_KIND.ENEMY:
                {
                    List<EditEnemyData> list = editEnemyDataTbl?.GetDataList(tab);
                    if (list != null)
                    {
                        List<EditIconData> retList = new List<EditIconData>();
                        foreach (var d in list)
                        {
                            retList.Add(d.iconData);
                        }
                        return retList;
                    }
                }
                break;
    
            case EditIconData.ICON_KIND.WIND:
                {
                    List<EditWindData> list = editWindDataTbl?.GetDataList(tab);
                    if (list != null)
                    {
                        List<EditIconData> retList = new List<EditIconData>();
                        foreach (var d in list)
                        {
                            retList.Add(d.iconData);
                        }
                        return retList;
                    }
                }
                break;
            }
            return null;
        }

        public List<EditSaveData> GetEditSaveDataList()
        {
            return editSaveDataTbl?.GetDataList();
        }

        /// <summary>
        /// Finds the first save entry whose icon id equals id, using List.Find. The result is null
        /// when no entry matches, the table is unassigned or the table returns no list. With
        /// duplicate ids, only the earliest entry is returned.
        /// </summary>
        public EditSaveData GetEditSaveData(int id)
        {
            return editSaveDataTbl?.GetDataList()?.Find(o => o.iconData.id == id);
        }

        /// <summary>
        /// Calls Init on each save entry with its position in the table's list, counting from 0.
        /// For example, the third entry gets 2. Without a save table there is nothing to number.
        /// </summary>
        void EditSaveDataListInit()
        {
            if (editSaveDataTbl == null) return;
            int add = 0;
            foreach (var d in editSaveDataTbl?.GetDataList())
            {
                d.Init(add);
                add++;
            }
        }

        /// <summary>
        /// Must run before the data lookups, because the table fields stay null until here.
        /// Requires a RectTransform on this object, since GetComponent is dereferenced directly.
        /// </summary>
        public void Init(Transform parent,EditImageDataTbl _editImageDataTbl, EditBlockDataTbl _editBlockDataTbl, EditEnemyDataTbl _editEnemyDataTbl, EditWindDataTbl _editWindDataTbl,EditSaveDataTbl _editSaveDataTbl)
		{
            // Reparents while keeping the world position. The next two lines set both offsets to
            // zero, so the rectangle's edges sit exactly on its anchors within the new parent.
            // Scale is then reset so the parent's scale is not carried over.
            transform.SetParent(parent, true);
            GetComponent<RectTransform>().offsetMin = Vector2.zero;
            GetComponent<RectTransform>().offsetMax = Vector2.zero;
            transform.localScale = Vector3.one;
			
            // Hides every panel before the tables are stored. Closing uses only panel references,
            // so it does not depend on the tables.
            SetMode(UI_MODE.HIDE);

            editImageDataTbl = _editImageDataTbl;
            editBlockDataTbl = _editBlockDataTbl;
            editEnemyDataTbl = _editEnemyDataTbl;
            editWindDataTbl = _editWindDataTbl;
            editSaveDataTbl = _editSaveDataTbl;

            // The manual panel gets a fixed setup here: it is attached to this transform, starts
            // on page 0 and computes its page count. This happens once per Init, not on every
            // Open.
            if (manualUI)
			{
                manualUI.Init(this.transform);
                manualUI.SetPageNo(0);
                manualUI.SetPageMax();
			}

            // Runs last because it reads editSaveDataTbl, which is assigned only a few lines
            // above.
            EditSaveDataListInit();
        }

        /// <summary>
        /// While panels are still moving, input is ignored. In EDIT, PLAYER or FOOD mode, a
        /// repeated Y on pad 1 plays the return sound and switches to MENU through the singleton
        /// Instance.
        /// </summary>
        void Update()
        {
            if (IsSetModeWait()) return;
            if (IsEditMode() && InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.Y, InputManager.PadID.PAD_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.RETURN);
                Instance.SetMode(UI_MODE.MENU);
            }
        }

        /// <summary>
        /// Returns true for exactly three modes: EDIT, PLAYER and FOOD. These are the modes in
        /// which Update listens for Y.
        /// </summary>
        public bool IsEditMode()
		{
			if (UIMode == UI_MODE.EDIT || UIMode == UI_MODE.PLAYER || UIMode == UI_MODE.FOOD)
			{
                return true;
			}
            return false;
		}

        /// <summary>
        /// Returns true while panels belonging to the current mode have not settled. For example,
        /// after SetMode(SAVE) it returns true until saveUI reports idle. An unassigned panel never
        /// counts as idle, so a mode that checks it keeps returning true. EDIT, NUM and any mode
        /// without a case return false immediately.
        /// </summary>
        public bool IsSetModeWait()
        {
            switch (UIMode)
            {
            // HIDE waits until every panel reports hidden. NONE and unassigned panels count as
            // hidden, so only assigned, still-visible panels hold it back.
            case UI_MODE.HIDE:
                for (UI_KIND i = UI_KIND.NONE; i < UI_KIND.NUM; i++)
                {
                    if (IsHide(i) == false) return true;
                }
                break;

            // These three modes check the menu and the edit control strip, even though SetMode
            // opens the edit strip only for PLAYER and FOOD, not for MENU.
            case UI_MODE.MENU:
            case UI_MODE.PLAYER:
            case UI_MODE.FOOD:
                if (IsIdle(UI_KIND.EDIT_CTRL_INFO) == false) return true;
                if (IsIdle(UI_KIND.MENU) == false) return true;
                break;
            // Most single-panel modes check only their main panel. The menu and RETURN_CTRL_INFO
            // that SetMode also opens for them are not checked.
            case UI_MODE.IMAGE:
                if (IsIdle(UI_KIND.IMAGE) == false) return true;
                break;
            case UI_MODE.BLOCK:
                if (IsIdle(UI_KIND.BLOCK) == false) return true;
                break;
            case UI_MODE.ENEMY:
                if (IsIdle(UI_KIND.ENEMY) == false) return true;
                break;
            case UI_MODE.WIND:
                if (IsIdle(UI_KIND.WIND) == false) return true;
                break;
            case UI_MODE.TIME:
                if (IsIdle(UI_KIND.TIME) == false) return true;
                break;
            case UI_MODE.SETTING_MENU:
                if (IsIdle(UI_KIND.CTRL_INFO) == false) return true;
                if (IsIdle(UI_KIND.SETTING_MENU) == false) return true;
                break;
            case UI_MODE.PLAY:
                if (IsIdle(UI_KIND.CTRL_INFO) == false) return true;
                if (IsIdle(UI_KIND.PLAYER_ENTRY) == false) return true;
                break;
            case UI_MODE.SAVE:
                if (IsIdle(UI_KIND.SAVE) == false) return true;
                break;
            case UI_MODE.LOAD:
                if (IsIdle(UI_KIND.LOAD) == false) return true;
                break;
            case UI_MODE.MANUAL:
                if (IsIdle(UI_KIND.MANUAL) == false) return true;
                break;
            case UI_MODE.BASIC_SETTING:
                if (IsIdle(UI_KIND.BASIC_SETTING) == false) return true;
                break;
            case UI_MODE.CTRLTYPE_SETTING:
                if (IsIdle(UI_KIND.CTRLTYPE_SETTING) == false) return true;
                break;
            case UI_MODE.BUTTON_SETTING:
                if (IsIdle(UI_KIND.BUTTON_SETTING) == false) return true;
                break;
            case UI_MODE.VIDEO_SETTING:
                if (IsIdle(UI_KIND.VIDEO_SETTING) == false) return true;
                break;
            case UI_MODE.WORKSHOP:
                if (IsIdle(UI_KIND.WORKSHOP) == false) return true;
                break;
            // ALL requires every panel to be idle. NONE counts as idle through IsIdle's default
            // branch.
            case UI_MODE.ALL:
                for (UI_KIND i = UI_KIND.NONE; i < UI_KIND.NUM; i++)
                {
                    if (IsIdle(i) == false) return true;
                }
                break;
            }
            return false;
        }

        /// <summary>
        /// Each branch closes everything before opening, so panels left from the previous mode do
        /// not stay on screen. Order also matters for PLAY: closing PLAYER_ENTRY switches the entry
        /// background off, and reopening it afterwards switches the background back on. Reversing
        /// the two steps would leave the background off.
        /// </summary>
        public void SetMode(UI_MODE mode)
		{
			switch(mode)
			{
			case UI_MODE.HIDE:
                CloseAllUI();
				break;
			case UI_MODE.EDIT:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.EDIT_CTRL_INFO);
				break;
            case UI_MODE.MENU:
                CloseAllUI();
                Open(UI_KIND.MENU);
                break;
            case UI_MODE.IMAGE:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.IMAGE);
                Open(UI_KIND.CTRL_INFO);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
            case UI_MODE.BLOCK:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.BLOCK);
                Open(UI_KIND.CTRL_INFO);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
            case UI_MODE.WIND:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.WIND);
                Open(UI_KIND.CTRL_INFO);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
			case UI_MODE.PLAYER:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.EDIT_CTRL_INFO);
                break;
			case UI_MODE.ENEMY:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.ENEMY);
                Open(UI_KIND.CTRL_INFO);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
			case UI_MODE.FOOD:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.EDIT_CTRL_INFO);
                break;
			case UI_MODE.TIME:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.TIME);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
			case UI_MODE.SETTING_MENU:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.CTRL_INFO);
                Open(UI_KIND.SETTING_MENU);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
            case UI_MODE.SAVE:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.SAVE);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
            case UI_MODE.LOAD:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.LOAD);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
            case UI_MODE.MANUAL:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.SETTING_MENU);
                Open(UI_KIND.MANUAL);
                Open(UI_KIND.CTRL_INFO);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
            case UI_MODE.BASIC_SETTING:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.BASIC_SETTING);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
            case UI_MODE.CTRLTYPE_SETTING:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.CTRLTYPE_SETTING);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
            case UI_MODE.BUTTON_SETTING:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.BUTTON_SETTING);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
            case UI_MODE.VIDEO_SETTING:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.VIDEO_SETTING);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
            case UI_MODE.WORKSHOP:
                CloseAllUI();
                Open(UI_KIND.MENU);
                Open(UI_KIND.WORKSHOP);
                Open(UI_KIND.RETURN_CTRL_INFO);
                break;
            case UI_MODE.PLAY:
                CloseAllUI();
                Open(UI_KIND.CTRL_INFO);
                Open(UI_KIND.PLAYER_ENTRY);
                break;
            // ALL skips CloseAllUI and opens all panels, including the player entry, which also
            // switches on the entry background.
            case UI_MODE.ALL:
                OpenAllUI();
                break;
            }

            // Stored after the panels are opened, so it changes even for NUM, which opens and
            // closes nothing.
            UIMode = mode;
		}

        /// <summary>
        /// Uses Unity's bool test on each panel reference, which is false for null or destroyed
        /// objects. An unassigned panel therefore returns false, while NONE and NUM fall to the
        /// default branch and return true.
        /// </summary>
        public bool IsIdle(UI_KIND kind)
        {
            switch (kind)
            {
            case UI_KIND.MENU:
                if (menuUI && menuUI.IsIdle()) return true;
                break;

            case UI_KIND.IMAGE:
                if (selectImageUI && selectImageUI.IsIdle()) return true;
                break;
            case UI_KIND.CTRL_INFO:
                if (ctrlInfoUI && ctrlInfoUI.IsIdle()) return true;
                break;
            case UI_KIND.EDIT_CTRL_INFO:
                if (editCtrlInfoUI && editCtrlInfoUI.IsIdle()) return true;
                break;
            case UI_KIND.RETURN_CTRL_INFO:
                if (returnCtrlInfoUI && returnCtrlInfoUI.IsIdle()) return true;
                break;
            case UI_KIND.BLOCK:
                if (selectBlockUI && selectBlockUI.IsIdle()) return true;
                break;
            case UI_KIND.ENEMY:
                if (selectEnemyUI && selectEnemyUI.IsIdle()) return true;
                break;
            case UI_KIND.WIND:
                if (selectWindUI && selectWindUI.IsIdle()) return true;
                break;
            case UI_KIND.TIME:
                if (settingTimeUI && settingTimeUI.IsIdle()) return true;
                break;

            case UI_KIND.SETTING_MENU:
                if (settingUI && settingUI.IsIdle()) return true;
                break;
            case UI_KIND.SAVE:
                if (saveUI && saveUI.IsIdle()) return true;
                break;
            case UI_KIND.LOAD:
                if (loadUI && loadUI.IsIdle()) return true;
                break;
            case UI_KIND.MANUAL:
                if (manualUI && manualUI.IsIdle()) return true;
                break;
            case UI_KIND.BASIC_SETTING:
                if (basicSettingUI && basicSettingUI.IsIdle()) return true;
                break;
            case UI_KIND.CTRLTYPE_SETTING:
                if (ctrlTypeSettingUI && ctrlTypeSettingUI.IsIdle()) return true;
                break;
            case UI_KIND.BUTTON_SETTING:
                if (buttonSettingUI && buttonSettingUI.IsIdle()) return true;
                break;
            case UI_KIND.VIDEO_SETTING:
                if (videoSettingUI && videoSettingUI.IsIdle()) return true;
                break;
            case UI_KIND.WORKSHOP:
                if (workshopUI && workshopUI.IsIdle()) return true;
                break;
            case UI_KIND.PLAYER_ENTRY:
                if (playerEntryUI && playerEntryUI.IsIdle()) return true;
                break;
            default:
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike IsIdle and IsOpen, this treats an unassigned panel as hidden. As a result, HIDE's
        /// wait and GetResultPlayerEntry do not block on missing panels.
        /// </summary>
        public bool IsHide(UI_KIND kind)
        {
            switch (kind)
            {
            case UI_KIND.MENU:
                if (menuUI == null || menuUI && menuUI.IsHide()) return true;
                break;

            case UI_KIND.IMAGE:
                if (selectImageUI == null ||selectImageUI && selectImageUI.IsHide()) return true;
                break;
            case UI_KIND.CTRL_INFO:
                if (ctrlInfoUI == null ||ctrlInfoUI && ctrlInfoUI.IsHide()) return true;
                break;
            case UI_KIND.EDIT_CTRL_INFO:
                if (editCtrlInfoUI == null ||editCtrlInfoUI && editCtrlInfoUI.IsHide()) return true;
                break;
            case UI_KIND.RETURN_CTRL_INFO:
                if (returnCtrlInfoUI == null ||returnCtrlInfoUI && returnCtrlInfoUI.IsHide()) return true;
                break;
            case UI_KIND.BLOCK:
                if (selectBlockUI == null ||selectBlockUI && selectBlockUI.IsHide()) return true;
                break;
            case UI_KIND.ENEMY:
                if (selectEnemyUI == null ||selectEnemyUI && selectEnemyUI.IsHide()) return true;
                break;
            case UI_KIND.WIND:
                if (selectWindUI == null ||selectWindUI && selectWindUI.IsHide()) return true;
                break;
            case UI_KIND.TIME:
                if (settingTimeUI == null ||settingTimeUI && settingTimeUI.IsHide()) return true;
                break;

            case UI_KIND.SETTING_MENU:
                if (settingUI == null ||settingUI && settingUI.IsHide()) return true;
                break;
            case UI_KIND.SAVE:
                if (saveUI == null ||saveUI && saveUI.IsHide()) return true;
                break;
            case UI_KIND.LOAD:
                if (loadUI == null ||loadUI && loadUI.IsHide()) return true;
                break;
            case UI_KIND.MANUAL:
                if ((manualUI == null) || (manualUI && manualUI.IsHide())) return true;
                break;
            case UI_KIND.BASIC_SETTING:
                if (basicSettingUI == null || basicSettingUI && basicSettingUI.IsHide()) return true;
                break;
            case UI_KIND.CTRLTYPE_SETTING:
                if (ctrlTypeSettingUI == null || ctrlTypeSettingUI && ctrlTypeSettingUI.IsHide()) return true;
                break;
            case UI_KIND.BUTTON_SETTING:
                if (buttonSettingUI == null || buttonSettingUI && buttonSettingUI.IsHide()) return true;
                break;
            case UI_KIND.VIDEO_SETTING:
                if (videoSettingUI == null || videoSettingUI && videoSettingUI.IsHide()) return true;
                break;
            case UI_KIND.WORKSHOP:
                if (workshopUI == null || workshopUI && workshopUI.IsHide()) return true;
                break;
            case UI_KIND.PLAYER_ENTRY:
                if (playerEntryUI == null || playerEntryUI && playerEntryUI.IsHide()) return true;
                break;
            default:
                return true;
            }
            return false;
        }

        /// <summary>
        /// Follows the same rules as IsIdle: an unassigned panel returns false, and NONE or NUM
        /// returns true.
        /// </summary>
        public bool IsOpen(UI_KIND kind)
        {
            switch (kind)
            {
            case UI_KIND.MENU:
                if (menuUI && menuUI.IsOpen()) return true;
                break;

            case UI_KIND.IMAGE:
                if (selectImageUI && selectImageUI.IsOpen()) return true;
                break;
            case UI_KIND.CTRL_INFO:
                if (ctrlInfoUI && ctrlInfoUI.IsOpen()) return true;
                break;
            case UI_KIND.EDIT_CTRL_INFO:
                if (editCtrlInfoUI && editCtrlInfoUI.IsOpen()) return true;
                break;
            case UI_KIND.RETURN_CTRL_INFO:
                if (returnCtrlInfoUI && returnCtrlInfoUI.IsOpen()) return true;
                break;
            case UI_KIND.BLOCK:
                if (selectBlockUI && selectBlockUI.IsOpen()) return true;
                break;
            case UI_KIND.ENEMY:
                if (selectEnemyUI && selectEnemyUI.IsOpen()) return true;
                break;
            case UI_KIND.WIND:
                if (selectWindUI && selectWindUI.IsOpen()) return true;
                break;

            case UI_KIND.TIME:
                if (settingTimeUI && settingTimeUI.IsOpen()) return true;
                break;

            case UI_KIND.SETTING_MENU:
                if (settingUI && settingUI.IsOpen()) return true;
                break;
            case UI_KIND.SAVE:
                if (saveUI && saveUI.IsOpen()) return true;
                break;
            case UI_KIND.LOAD:
                if (loadUI && loadUI.IsOpen()) return true;
                break;
            case UI_KIND.MANUAL:
                if (manualUI && manualUI.IsOpen()) return true;
                break;
            case UI_KIND.BASIC_SETTING:
                if (basicSettingUI && basicSettingUI.IsOpen()) return true;
                break;
            case UI_KIND.CTRLTYPE_SETTING:
                if (ctrlTypeSettingUI && ctrlTypeSettingUI.IsOpen()) return true;
                break;
            case UI_KIND.BUTTON_SETTING:
                if (buttonSettingUI && buttonSettingUI.IsOpen()) return true;
                break;
            case UI_KIND.VIDEO_SETTING:
                if (videoSettingUI && videoSettingUI.IsOpen()) return true;
                break;
            case UI_KIND.WORKSHOP:
                if (workshopUI && workshopUI.IsOpen()) return true;
                break;
            case UI_KIND.PLAYER_ENTRY:
                if (playerEntryUI && playerEntryUI.IsOpen()) return true;
                break;
            default:
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calls Init and then Open on each panel, so every opening starts from the state Init sets
        /// up. NONE and NUM have no case and do nothing, which lets OpenAllUI loop over every kind.
        /// </summary>
        public void Open(UI_KIND kind)
        {
            switch (kind)
            {
            case UI_KIND.MENU:
                if (menuUI) { menuUI.Init(); menuUI.Open(); }
                break;

            case UI_KIND.IMAGE:
                if (selectImageUI) { selectImageUI.Init(); selectImageUI.Open(); }
                break;
            case UI_KIND.CTRL_INFO:
                if (ctrlInfoUI) { ctrlInfoUI.Init(); ctrlInfoUI.Open(); }
                break;
            case UI_KIND.EDIT_CTRL_INFO:
                if (editCtrlInfoUI) { editCtrlInfoUI.Init(); editCtrlInfoUI.Open(); }
                break;
            case UI_KIND.RETURN_CTRL_INFO:
                if (returnCtrlInfoUI) { returnCtrlInfoUI.Init(); returnCtrlInfoUI.Open(); }
                break;
            case UI_KIND.BLOCK:
                if (selectBlockUI) { selectBlockUI.Init(); selectBlockUI.Open(); }
                break;
            case UI_KIND.ENEMY:
                if (selectEnemyUI) { selectEnemyUI.Init(); selectEnemyUI.Open(); }
                break;
            case UI_KIND.WIND:
                if (selectWindUI) { selectWindUI.Init(); selectWindUI.Open(); }
                break;
            case UI_KIND.TIME:
                if (settingTimeUI) { settingTimeUI.Init(); settingTimeUI.Open(); }
                break;

            case UI_KIND.SETTING_MENU:
                if (settingUI) { settingUI.Init(); settingUI.Open(); }
                break;
            case UI_KIND.SAVE:
                if (saveUI) { saveUI.Init(); saveUI.Open(); }
                break;
            case UI_KIND.LOAD:
                if (loadUI) { loadUI.Init(); loadUI.Open(); }
                break;
            case UI_KIND.MANUAL:
                if (manualUI) { manualUI.Init(); manualUI.Open(); }
                break;
            case UI_KIND.BASIC_SETTING:
                if (basicSettingUI) { basicSettingUI.Init(); basicSettingUI.Open(); }
                break;
            case UI_KIND.CTRLTYPE_SETTING:
                if (ctrlTypeSettingUI) { ctrlTypeSettingUI.Init(); ctrlTypeSettingUI.Open(); }
                break;
            case UI_KIND.BUTTON_SETTING:
                // Closes the system select window before the button settings panel initialises and
                // opens.
                if (buttonSettingUI) { SystemUIManager.Instance.CloseSelectWindow(); buttonSettingUI.Init(); buttonSettingUI.Open(); }
                break;
            case UI_KIND.VIDEO_SETTING:
                if (videoSettingUI) { videoSettingUI.Init(); videoSettingUI.Open(); }
                break;
            case UI_KIND.WORKSHOP:
                if (workshopUI) { workshopUI.Init(); workshopUI.Open(); }
                break;
            case UI_KIND.PLAYER_ENTRY:
                // Opening the entry panel also switches on the entry background. Close switches it
                // off again, so opens and closes of this panel should come in pairs.
                if (playerEntryUI) { playerEntryUI.Init(); playerEntryUI.Open();
                    StageEditModeManager.Instance.SetEntryBackground(true);
                }
                break;
            }
        }

        /// <summary>
        /// Passes the flag to the button settings panel when one is assigned. Nothing else in this
        /// class reads it.
        /// </summary>
        public void SetOpenMenuButtonSettingUI(bool menu)
		{
            if (buttonSettingUI)
			{
                buttonSettingUI.SetOpenMenu(menu);
            }
		}

        /// <summary>
        /// Opens every kind in enum order. NONE is skipped by Open's switch, and PLAYER_ENTRY is
        /// included.
        /// </summary>
        public void OpenAllUI()
        {
            for (UI_KIND i = UI_KIND.NONE; i < UI_KIND.NUM; i++)
            {
                Open(i);
            }
        }

        /// <summary>
        /// Calls each panel's Close with no Init. NONE and NUM have no case, so CloseAllUI can pass
        /// them safely.
        /// </summary>
        public void Close(UI_KIND kind)
        {
            switch (kind)
            {
            case UI_KIND.MENU:
                if (menuUI) menuUI.Close();
                break;

            case UI_KIND.IMAGE:
                if (selectImageUI) selectImageUI.Close();
                break;
            case UI_KIND.CTRL_INFO:
                if (ctrlInfoUI) ctrlInfoUI.Close();
                break;
            case UI_KIND.EDIT_CTRL_INFO:
                if (editCtrlInfoUI) editCtrlInfoUI.Close();
                break;
            case UI_KIND.RETURN_CTRL_INFO:
                if (returnCtrlInfoUI) returnCtrlInfoUI.Close();
                break;
            case UI_KIND.BLOCK:
                if (selectBlockUI) selectBlockUI.Close();
                break;
            case UI_KIND.ENEMY:
                if (selectEnemyUI) selectEnemyUI.Close();
                break;
            case UI_KIND.WIND:
                if (selectWindUI) selectWindUI.Close();
                break;

            case UI_KIND.TIME:
                if (settingTimeUI) settingTimeUI.Close();
                break;

            case UI_KIND.SETTING_MENU:
                if (settingUI) settingUI.Close();
                break;
            case UI_KIND.SAVE:
                if (saveUI) saveUI.Close();
                break;
            case UI_KIND.LOAD:
                if (loadUI) loadUI.Close();
                break;
            case UI_KIND.MANUAL:
                if (manualUI) manualUI.Close();
                break;

            case UI_KIND.BASIC_SETTING:
                if (basicSettingUI) basicSettingUI.Close();
                break;
            case UI_KIND.CTRLTYPE_SETTING:
                if (ctrlTypeSettingUI) ctrlTypeSettingUI.Close();
                break;
            case UI_KIND.BUTTON_SETTING:
                if (buttonSettingUI) buttonSettingUI.Close();
                break;
            case UI_KIND.VIDEO_SETTING:
                if (videoSettingUI) videoSettingUI.Close();
                break;
            case UI_KIND.WORKSHOP:
                if (workshopUI) workshopUI.Close();
                break;
            case UI_KIND.PLAYER_ENTRY:
                // Close and DispOff run only while the panel is not already hidden, so a panel
                // that is hidden is not closed a second time. The entry background is switched off
                // whenever the panel is assigned, even when it was already hidden.
                if (playerEntryUI)
                {
                    if (!playerEntryUI.IsHide())
                    {
                        playerEntryUI.Close();
                        playerEntryUI.DispOff();
                    }
                    StageEditModeManager.Instance.SetEntryBackground(false);
                }
                break;
            }
        }

        /// <summary>
        /// Visits every kind from NONE up to NUM (excluding NUM). SetMode relies on this before
        /// almost every mode, and it always ends with the entry background off when the entry panel
        /// exists.
        /// </summary>
        public void CloseAllUI()
        {
            for (UI_KIND i = UI_KIND.NONE; i < UI_KIND.NUM; i++)
            {
                Close(i);
            }
        }

        /// <summary>
        /// Returns NONE while the entry panel is still visible or closing. Once it is hidden, the
        /// result is DECIDE or CANSEL, based on the panel's decide flag. A missing panel counts as
        /// hidden (IsHide), and with nobody to cancel the result is DECIDE.
        /// </summary>
        public RESULT GetResultPlayerEntry()
		{
            if (IsHide(UI_KIND.PLAYER_ENTRY))
			{
                if (playerEntryUI && !playerEntryUI.IsDecide()) return RESULT.CANSEL;
                return RESULT.DECIDE;
            }
            return RESULT.NONE;
        }

        /// <summary>
        /// Only stores the value. IsReturnTitle returns it unchanged.
        /// </summary>
        public void SetReturnTitle(bool tf)
		{
            isReturnTitle = tf;
		}

        public bool IsReturnTitle()
		{
            return isReturnTitle;
		}

        /// <summary>
        /// The control-icon methods below forward to ctrlIcon only when the reference is not null,
        /// and otherwise do nothing.
        /// </summary>
        public void SetDispCtrlIcon(bool tf, bool cursor, bool turn, bool put, bool delete)
        {
            ctrlIcon?.SetDisp(tf, cursor, turn, put, delete);
        }
        /// <summary>
        /// Forwards the sprite and kind with the first argument fixed to false.
        /// </summary>
        public void SetCtrlIcon(Sprite sprite, CtrlIconObj.BASE_KIND kind)
		{
            ctrlIcon?.SetIcon(false, sprite, kind);
		}
        public void SetCtrlIcon(PLAYER_CTRL pl)
        {
            ctrlIcon?.SetIcon(pl);
        }
        public void SetCtrlIcon(bool isBigFood, int no)
		{
            ctrlIcon?.SetIcon(isBigFood, no);
        }
        public void SetCtrlIconCursorPlay(bool isLeft)
		{
            ctrlIcon?.CursorPlay(isLeft);
		}
        public void SetCtrlIconTurnPlay()
		{
            ctrlIcon?.TurnPlay();
        }
        public void SetCtrlIconPutPlay()
		{
            ctrlIcon?.PutPlay();
        }
        public void SetCtrlIconDeletePlay()
		{
            ctrlIcon?.DeletePlay();
        }

        /// <summary>
        /// The cursor sound plays for every kind, including kinds with no case here. Only BLOCK,
        /// ENEMY and WIND move a selection, and their panel references are used without a null
        /// check.
        /// </summary>
        public void AddSelData(UI_KIND kind)
        {
            AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
            switch (kind)
            {
            case UI_KIND.BLOCK:
                selectBlockUI.AddSelData();
                break;
            case UI_KIND.ENEMY:
                selectEnemyUI.AddSelData();
                break;
            case UI_KIND.WIND:
                selectWindUI.AddSelData();
                break;
            }
        }

        /// <summary>
        /// Mirrors AddSelData: the sound plays first for any kind, and only the block, enemy and
        /// wind panels are stepped back.
        /// </summary>
        public void SubSelData(UI_KIND kind)
        {
            AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
            switch (kind)
            {
            case UI_KIND.BLOCK:
                selectBlockUI.SubSelData();
                break;
            case UI_KIND.ENEMY:
                selectEnemyUI.SubSelData();
                break;
            case UI_KIND.WIND:
                selectWindUI.SubSelData();
                break;
            }
        }

        /// <summary>
        /// Forwards to the wind panel without a null check, so selectWindUI must be assigned before
        /// this is called.
        /// </summary>
        public void SetEmptyWindData()
        {
            selectWindUI.SetEmptyWindData();
        }
    }
}
