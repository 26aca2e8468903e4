/*
 * Shows the shared achievement notice window and reports what the player did with it. It is used
 * for album unlocks, edit-content unlocks and the hard-mode notice. The specialised openers each
 * pick a text ID and funnel into OpenAchievementWindow, which fills the window, clears any earlier
 * decision and opens it. Callers then poll GetAchievementDecideState or IsAchievementDecideState
 * to see when the player has answered, and IsHideAchievementWindow to see when the window has
 * gone. A missing window component turns the window calls into no-ops and makes the queries report
 * hidden and undecided.
 */
using UnityEngine;

namespace LORNEREX
{
    // -------------------------------------
    // システム周りUI管理用
    // - 実績ウィンドウ周り
    // -------------------------------------
    public partial class SystemUIManager : Singleton<SystemUIManager>
    {
        /// <summary>
        /// Fills the window from translation text IDs. dispTitle is passed to SetTitleImage
        /// together with isHard, so a caller can drop the title, as OpenEditContent does. All
        /// content is set before Open, so the window opens already filled.
        /// </summary>
        public void OpenAchievementWindow(bool isHard, int infoTxtID, int buttonTxtID, bool dispTitle = true)
        {
            if (achievementWindowUI == null)
            {
                return;
            }
            
            achievementWindowUI.SetTitleImage(isHard, dispTitle);
            achievementWindowUI.SetInfoTxt(infoTxtID);
            achievementWindowUI.SetButtonTxt(buttonTxtID);
            achievementWindowUI.SetButton();
            // Clearing the decision before opening stops a choice left over from the previous
            // showing from being read as the answer to this one.
            ResetAchievementDecideState();
            achievementWindowUI.Open();
            // After opening, InputManager gets SetIsButtonSettingMenu(false, true), the same call
            // the select and error window openers make.
            InputManager.Instance.SetIsButtonSettingMenu(false, true);
        }

        /// <summary>
        /// Runs the same sequence as the ID overload but takes ready-made strings, and the title is
        /// always shown.
        /// </summary>
        public void OpenAchievementWindow(bool isHard, string infoTxt, string buttonTxt)
        {
            if (achievementWindowUI == null)
            {
                return;
            }

            achievementWindowUI.SetTitleImage(isHard, true);
            achievementWindowUI.SetInfoTxt(infoTxt);
            achievementWindowUI.SetButtonTxt(buttonTxt);
            achievementWindowUI.SetButton();
            ResetAchievementDecideState();
            achievementWindowUI.Open();
            InputManager.Instance.SetIsButtonSettingMenu(false, true);
        }


        public void CloseAchievementWindow()
        {
            if (achievementWindowUI == null)
            {
                return;
            }

            achievementWindowUI.Close();
        }

        /// <summary>
        /// Returns true when the component is missing, so a loop that waits for the window to hide
        /// ends at once.
        /// </summary>
        public bool IsHideAchievementWindow()
        {
            if (achievementWindowUI == null)
            {
                return true;
            }

            return achievementWindowUI.IsHide();
        }

        public AchievementWindowUI.DECIDE_STATE GetAchievementDecideState()
        {
            if (achievementWindowUI == null)
            {
                return AchievementWindowUI.DECIDE_STATE.NONE;
            }

            return achievementWindowUI.GetDecideState();
        }

        /// <summary>
        /// Any value other than NONE counts as decided. Unlike the select and error checks, there
        /// is no separate test for a cancel value here.
        /// </summary>
        public bool IsAchievementDecideState()
        {
            return (GetAchievementDecideState() != AchievementWindowUI.DECIDE_STATE.NONE);
        }

        public void ResetAchievementDecideState()
        {
            if (achievementWindowUI != null)
            {
                achievementWindowUI.ResetDecideState();
            }
        }

        public void OpenHardModeWindow()
        {
            // Hard title variant, using button text ID 160, the same button text that every
            // achievement opener in this file uses.
            OpenAchievementWindow(true, 159, 160, true);
        }

        /// <summary>
        /// Shows the unlock notice for one album item at most once. Nothing is shown and false is
        /// returned when this item's notice was already displayed or the item is not unlocked yet.
        /// Otherwise the window opens, the displayed flag is recorded and true is returned.
        /// </summary>
        public bool OpenAlbumContent(ALBUM_CONTENT content)
        {
            if (GlobalData.Instance.IsDispOpenAlbumContent(content))
            {
                return false;
            }

            if (!GlobalData.Instance.IsOpenAlbumContent(content))
            {
                return false;
            }

            // Each item maps to its own info text ID with the normal, non-hard title; for example,
            // BGM_3 opens with info text 164 and button text 160. The BGM entries run in order
            // from 162 for BGM_1 to 175 for BGM_14, and the movie and challenge items use IDs
            // outside that run.
            switch (content)
            {
                case ALBUM_CONTENT.BGM_1:
                    OpenAchievementWindow(false, 162, 160);
                    break;
                case ALBUM_CONTENT.BGM_2:
                    OpenAchievementWindow(false, 163, 160);
                    break;
                case ALBUM_CONTENT.BGM_3:
                    OpenAchievementWindow(false, 164, 160);
                    break;
                case ALBUM_CONTENT.BGM_4:
                    OpenAchievementWindow(false, 165, 160);
                    break;
                case ALBUM_CONTENT.BGM_5:
                    OpenAchievementWindow(false, 166, 160);
                    break;
                case ALBUM_CONTENT.BGM_6:
                    OpenAchievementWindow(false, 167, 160);
                    break;
                case ALBUM_CONTENT.BGM_7:
                    OpenAchievementWindow(false, 168, 160);
                    break;
                case ALBUM_CONTENT.BGM_8:
                    OpenAchievementWindow(false, 169, 160);
                    break;
                case ALBUM_CONTENT.BGM_9:
                    OpenAchievementWindow(false, 170, 160);
                    break;
                case ALBUM_CONTENT.BGM_10:
                    OpenAchievementWindow(false, 171, 160);
                    break;
                case ALBUM_CONTENT.BGM_11:
                    OpenAchievementWindow(false, 172, 160);
                    break;
                case ALBUM_CONTENT.BGM_12:
                    OpenAchievementWindow(false, 173, 160);
                    break;
                case ALBUM_CONTENT.BGM_13:
                    OpenAchievementWindow(false, 174, 160);
                    break;
                case ALBUM_CONTENT.BGM_14:
                    OpenAchievementWindow(false, 175, 160);
                    break;
                case ALBUM_CONTENT.MOVIE_OP:
                    OpenAchievementWindow(false, 176, 160);
                    break;
                case ALBUM_CONTENT.MOVIE_ED:
                    OpenAchievementWindow(false, 177, 160);
                    break;
                case ALBUM_CONTENT.CHALLENGE_TITLE:
                    OpenAchievementWindow(false, 233, 160);
                    break;
                case ALBUM_CONTENT.CHALLENGE_SKILL:
                    OpenAchievementWindow(false, 326, 160);
                    break;
                case ALBUM_CONTENT.CHALLENGE_BGM_1:
                    OpenAchievementWindow(false, 234, 160);
                    break;
                case ALBUM_CONTENT.CHALLENGE_BGM_2:
                    OpenAchievementWindow(false, 235, 160);
                    break;
                case ALBUM_CONTENT.CHALLENGE_BGM_3:
                    OpenAchievementWindow(false, 236, 160);
                    break;
                case ALBUM_CONTENT.CHALLENGE_BGM_4:
                    OpenAchievementWindow(false, 237, 160);
                    break;
                case ALBUM_CONTENT.CHALLENGE_RESULT:
                    OpenAchievementWindow(false, 327, 160);
                    break;
                // NUM is the count marker, not an item. It and any unlisted value return false and
                // leave the displayed flag untouched.
                case ALBUM_CONTENT.NUM:
                default:
                    return false;
            }

            // Reached only after a case has called the opener. The flag is set even when the
            // window component is missing, because OpenAchievementWindow then returns silently, so
            // the check above will skip this item from then on.
            GlobalData.Instance.SetDispOpenAlbumContent(content, true);
            return true;
        }

        /// <summary>
        /// Shows the unlock notice for an edit icon kind, with no title image. Unlike
        /// OpenAlbumContent, it goes ahead only when IsDispOpneEditContentStatus returns true. Each
        /// handled kind calls SetDispOpneEditContentStatus right after opening, and any other kind
        /// returns false.
        /// </summary>
        public bool OpenEditContent(EditIconData.ICON_KIND kind)
        {
            if (!GlobalData.Instance.IsDispOpneEditContentStatus(kind))
            {
                return false;
            }

            switch (kind)
            {
                case EditIconData.ICON_KIND.IMAGE:
                    OpenAchievementWindow(false, 601, 160, false);
                    GlobalData.Instance.SetDispOpneEditContentStatus(kind);
                    break;
                case EditIconData.ICON_KIND.BLOCK:
                    OpenAchievementWindow(false, 600, 160, false);
                    GlobalData.Instance.SetDispOpneEditContentStatus(kind);
                    break;
                case EditIconData.ICON_KIND.ENEMY:
                    OpenAchievementWindow(false, 602, 160, false);
                    GlobalData.Instance.SetDispOpneEditContentStatus(kind);
                    break;
                default:
                    return false;
            }

            return true;
        }
    }
}
