/*
 * Wraps Steam leaderboards for the game: GetRankingData and UploadScore each start a coroutine
 * that shows a connecting indicator, sends Steamworks requests and polls shared flags until the
 * asynchronous callbacks set them. Each request first looks up a leaderboard by the board name
 * derived from a Category, then chains a CallResult into a download or upload. The handler for
 * that step stores entries in m_scoreRankDatas or m_scoreRankDataOwn and sets _request_finish. The
 * coroutines clear _request_finish before each stage and wait on it with a login check and a
 * timeout, sending failures to an error window. Callers poll IsFinished, then read the stored
 * entries, GetResult and GetRatio.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.IO;

using Steamworks;

namespace LORNEREX
{
    /// <summary>
    /// All stages share _request_finish, _finish, _upload_finish and the stored entries, so two
    /// ranking coroutines running at once would overwrite each other's flags and data.
    /// </summary>
    public class RankingManager : MonoBehaviour
    {

        /// <summary>
        /// The local player's own entry. OnDownloadEntrieseForUsers fills it only when Steam
        /// returns a row for this user, and GetRankingData resets it to a default struct before
        /// each request.
        /// </summary>
        LeaderboardEntry_t m_scoreRankDataOwn;

        //--------------------------

        [SerializeField]
        private bool _dummyConnection = false;

        // Singleton
        private static RankingManager _instance = null;
        public static RankingManager Instance { get { return _instance; } }

        void Awake()
        {
            // The first instance wins: any later copy destroys its own GameObject and leaves
            // _instance unchanged.
            if (_instance)
            {
                GameObject.Destroy(gameObject);
                return;
            }
            _instance = this;
        }

        /// <summary>
        /// Ends at once; Resident awaits it in sequence like the other managers.
        /// </summary>
        public IEnumerator Initialize()
        {
            yield break;
        }

        public void SetUserHandle()
        {
        }
        /// <summary>
        /// _request_finish is the handshake between the coroutines and the Steam callbacks: a
        /// coroutine clears it before a request and a handler sets it when done. _upload_finish
        /// records whether Steam reported the stored best score as changed.
        /// </summary>
        bool _request_finish = false;
        bool _upload_finish = false;

        /// <summary>
        /// Finds the category's leaderboard, after which DownloadEntriesForUsers fetches only the
        /// local user's entry. When Steam isn't initialized nothing is sent, so _request_finish
        /// stays false and the caller's timeout ends the wait.
        /// </summary>
        void Request_GetUsersRanks(Category category)
        {
            if (SteamManager.Initialized)
            {
                CallResult<LeaderboardFindResult_t>.Create().Set(SteamUserStats.FindLeaderboard(GetRankingBoardId(category)), DownloadEntriesForUsers);
            }
        }
        /// <summary>
        /// The same lookup, chained into DownloadEntries for the global list instead.
        /// </summary>
        void Request_GetRanking(Category category)
        {
            if (SteamManager.Initialized)
            {
                CallResult<LeaderboardFindResult_t>.Create().Set(SteamUserStats.FindLeaderboard(GetRankingBoardId(category)), DownloadEntries);
            }
        }
        /// <summary>
        /// The score is stored in _Score before the lookup because the UploadScore callback
        /// receives only the find result. The default unchecked uint-to-int conversion wraps values
        /// above int.MaxValue to negative numbers.
        /// </summary>
        void Request_UploadScore(Category category,uint score)
        {
            if (SteamManager.Initialized)
            {
                _Score = (int)score;
                CallResult<LeaderboardFindResult_t>.Create().Set(SteamUserStats.FindLeaderboard(GetRankingBoardId(category)), UploadScore);
            }
        }
        int _Score = 0;
        private void UploadScore(LeaderboardFindResult_t result , bool failure)
        {
            // Leaves on a failed call or when no board with that name exists; _request_finish is
            // not set here.
            if (failure || result.m_bLeaderboardFound == 0)
            {
                return;
            }
            // スコアのアップロード
            var uploadScore = SteamUserStats.UploadLeaderboardScore(result.m_hSteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, _Score, new int[0], 0);
            // With KeepBest on the line above, Steam keeps the higher of the stored and the new
            // score. The outcome arrives in OnUploadScore.
            CallResult<LeaderboardScoreUploaded_t>.Create().Set(uploadScore, OnUploadScore);
        }
        private void OnUploadScore(LeaderboardScoreUploaded_t result, bool failure)
        {
            // _request_finish is set only when Steam reports success; otherwise the waiting
            // coroutine ends through its timeout.
            if (failure || result.m_bSuccess != 1)
            {
                return;
            }
            _request_finish = true;
            // m_bScoreChanged is nonzero when the new score replaced the stored best, which later
            // makes CO_UploadScore open the high-score window.
            _upload_finish = result.m_bScoreChanged != 0;
        }
        void DownloadEntriesForUsers(LeaderboardFindResult_t result, bool failure)
        {
            if (failure || result.m_bLeaderboardFound == 0)
            {
                _request_finish = true;
                return;
            }
            // A one-element array holding the local Steam ID, so at most one row comes back.
            CSteamID[] request = { SteamUser.GetSteamID() };
            var download = SteamUserStats.DownloadLeaderboardEntriesForUsers(result.m_hSteamLeaderboard, request, request.Length);
            CallResult<LeaderboardScoresDownloaded_t>.Create().Set(download, OnDownloadEntrieseForUsers);
        }
        void OnDownloadEntrieseForUsers(LeaderboardScoresDownloaded_t result, bool failure)
        {
            if( failure)
            {
                _request_finish = true;
                return;
            }
            LeaderboardEntry_t ScoreData;
            // Only row 0 is read. When the user has no entry on this board, the row's Steam ID is
            // 0 and m_scoreRankDataOwn keeps its reset value.
            SteamUserStats.GetDownloadedLeaderboardEntry(result.m_hSteamLeaderboardEntries, 0, out ScoreData, new int[0], 0);
            // ダウンロードできていて
            if (ScoreData.m_steamIDUser.m_SteamID != 0)
            {
                // 自分のレコードを格納しておく
                m_scoreRankDataOwn = ScoreData;
            }
            // The board's total entry count becomes the denominator of the rank ratio in
            // CO_UploadScore.
            m_rankingNum = SteamUserStats.GetLeaderboardEntryCount(result.m_hSteamLeaderboard);
            _request_finish = true;
        }
        void DownloadEntries(LeaderboardFindResult_t result, bool failure)
        {
            if (failure || result.m_bLeaderboardFound == 0)
            {
                _request_finish = true;
                return;
            }
            // Requests global entries in the rank range 0 to 100, which matches the 100-element
            // m_scoreRankDatas array.
            var download = SteamUserStats.DownloadLeaderboardEntries(result.m_hSteamLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 0, 100);
            CallResult<LeaderboardScoresDownloaded_t>.Create().Set(download, OnDownloadEntriese);
        }
       void OnDownloadEntriese(LeaderboardScoresDownloaded_t result, bool failure)
        {
            if (failure)
            {
                _request_finish = true;
                return;
            }

            // Copies each downloaded row into m_scoreRankDatas at the same index it had in the
            // download.
            for (int i = 0; i < result.m_cEntryCount; ++i)
            {
                LeaderboardEntry_t ScoreData;
                SteamUserStats.GetDownloadedLeaderboardEntry(result.m_hSteamLeaderboardEntries, i, out ScoreData, new int[0], 0);
                // 格納しておく
                m_scoreRankDatas[i] = ScoreData;
            }
            m_rankingNum = SteamUserStats.GetLeaderboardEntryCount(result.m_hSteamLeaderboard);
            // _finish is set here as well as at the end of CO_GetRankingData.
            _finish = true;
            _request_finish = true;
        }
        /// <summary>
        /// True while no ranking coroutine is running: GetRankingData and CO_UploadScore clear it,
        /// and every coroutine exit sets it again.
        /// </summary>
        public bool IsFinished()
        {
            return _finish;
        }
        /// <summary>
        /// _result starts as Succeeded, and only the dummy-connection branch writes another value,
        /// RankingModuleIsInvalid.
        /// </summary>
        public Result GetResult()
        {
            return _result;
        }

        public LeaderboardEntry_t GetRankingDataOwn()
        {
            return m_scoreRankDataOwn;
        }
        public LeaderboardEntry_t[] GetRankingDataTop()
        {
            // Returns the live array, which the next GetRankingData clears.
            return m_scoreRankDatas;
        }
        public float GetRatio()
        {
            // Stays -1 until a challenge upload computes it; afterwards it holds a value in 0..1
            // and is not reset between uploads.
            return _ratio;
        }
        /// <summary>
        /// The values are not in area order. GetCategory maps area IDs onto them (areaID 2 gives
        /// Area1Hard = 8), and GetRankingBoardId maps each value to a board name. First shares
        /// value 1 with Area1Normal and End aliases ChallengeMulti, so neither names a category of
        /// its own.
        /// </summary>
        public enum Category
        {
            None,
            First = 1,
            // エリア
            Area1Normal = 1,
            Area1Hard = 8,
            Area2Normal = 6,
            Area2Hard = 4,
            Area3Normal = 2,
            Area3Hard = 9,
            Area4Normal = 7,
            Area4Hard = 5,
            Area5Normal = 3,
            Area5Hard = 10,
            Original = 11,
            // チャレンジ
            ChallengeSolo = 12,
            ChallengeMulti = 13,
            End = Category.ChallengeMulti,
        }

        /// <summary>
        /// Sized 100 to match the download range and the reset loop in GetRankingData.
        /// </summary>
        LeaderboardEntry_t[] m_scoreRankDatas = new LeaderboardEntry_t[100];
        /// <summary>
        /// Total entry count of the last board downloaded. It is a double so that Rank /
        /// m_rankingNum divides in floating point.
        /// </summary>
        double m_rankingNum = 0.0;

        /// <summary>
        /// Area IDs 1..10 alternate Normal (odd) and Hard (even), so areaID 3 gives Area2Normal; 11
        /// gives Original. For 13, playerNum above 1 picks ChallengeMulti and anything else
        /// ChallengeSolo. Every other ID, 12 included, gives None.
        /// </summary>
        public static Category GetCategory(int areaID, int playerNum = 1)
        {
            switch (areaID)
            {
                case 1: return Category.Area1Normal;
                case 2: return Category.Area1Hard;
                case 3: return Category.Area2Normal;
                case 4: return Category.Area2Hard;
                case 5: return Category.Area3Normal;
                case 6: return Category.Area3Hard;
                case 7: return Category.Area4Normal;
                case 8: return Category.Area4Hard;
                case 9: return Category.Area5Normal;
                case 10: return Category.Area5Hard;
                case 11: return Category.Original;
                case 13: return playerNum > 1 ? Category.ChallengeMulti : Category.ChallengeSolo;

            }
            return Category.None;
        }
        string GetRankingBoardId(Category category)
        {
            // Board names run by difficulty, then area: areas 1–5 Normal are 00–04 and Hard are
            // 05–09. None, and any unlisted value, gives an empty string.
            switch (category)
            {
                case Category.Area1Normal: return "RANKING_BOARD_00";
                case Category.Area2Normal: return "RANKING_BOARD_01";
                case Category.Area3Normal: return "RANKING_BOARD_02";
                case Category.Area4Normal: return "RANKING_BOARD_03";
                case Category.Area5Normal: return "RANKING_BOARD_04";
                case Category.Area1Hard: return "RANKING_BOARD_05";
                case Category.Area2Hard: return "RANKING_BOARD_06";
                case Category.Area3Hard: return "RANKING_BOARD_07";
                case Category.Area4Hard: return "RANKING_BOARD_08";
                case Category.Area5Hard: return "RANKING_BOARD_09";
                case Category.Original: return "RANKING_BOARD_10";

                case Category.ChallengeSolo: return "RANKING_BOARD_11";
                case Category.ChallengeMulti: return "RANKING_BOARD_12";
                default:   return "";
            }
        }
        /// <summary>
        /// Every stored entry and the own entry are reset to default structs before the coroutine
        /// starts, so values from an earlier category don't remain while the new one downloads.
        /// </summary>
        public void GetRankingData(Category category)
        {
            _finish = false;

            LeaderboardEntry_t oldData = new LeaderboardEntry_t();
            for(int i = 0;i<100;i++)
            {
                m_scoreRankDatas[i] = oldData;
            }
            m_scoreRankDataOwn = oldData;
            StartCoroutine(CO_GetRankingData(category));
        }
        /// <summary>
        /// Runs two stages, the local user's row and then the global list, each gated on the
        /// previous stage not erroring. The single TimeOutTimer accumulates across both wait loops,
        /// so timeOutSecond limits the whole request rather than each stage.
        /// </summary>
        IEnumerator CO_GetRankingData(Category category)
        {
            // This default text ID is the one shown when the timeout fires; a login failure
            // replaces it.
            int ErrorTextID = 277;
            float TimeOutTimer = 0.0f;
            bool error = false;

            //完了、エラーウィンドウがインスタンスするまで接続中表示
            Singleton<SystemUIManager>.Instance.SetConnectingDisp(true);
            //接続してからランキングデータをとりにいくまで接続中を表示しない
            yield return new WaitForSeconds(2.0f);

            // Login is checked after the two-second pause and before the dummy check, so even a
            // dummy connection requires a logged-on Steam user.
            if (!SteamUser.BLoggedOn())
            {
                ErrorTextID = 395; // Steamにログインしていません。
                goto LABEL_SEND_ERROR;
            }

            // _dummyConnection, a serialized field, skips every Steam request.
            if (!_dummyConnection)
            {

                if (!error)
                {
                    //自分のデータを取ってくる
                    _request_finish = false;
                    Request_GetUsersRanks(category);

                    // Each frame the loop re-checks login and the timeout; a timeout jumps to the
                    // error label with ErrorTextID still at its default.
                    while (!_request_finish)
                    {
                        TimeOutTimer += Time.deltaTime;
                        if (!SteamUser.BLoggedOn())
                        {
                            ErrorTextID = 395; // Steamにログインしていません。
                            goto LABEL_SEND_ERROR;
                        }
                        if (timeOutSecond < TimeOutTimer)
                        {
                            goto LABEL_SEND_ERROR;
                        }
                        yield return null;
                    }
                    error = _result != Result.Succeeded;
                }
                if (!error)
                {
                    //ランキングを取ってくる
                    _request_finish = false;
                    Request_GetRanking(category);
                    while (!_request_finish)
                    {
                        TimeOutTimer += Time.deltaTime;
                        if (!SteamUser.BLoggedOn())
                        {
                            ErrorTextID = 395; // Steamにログインしていません。
                            goto LABEL_SEND_ERROR;
                        }
                        if (timeOutSecond < TimeOutTimer)
                        {
                            goto LABEL_SEND_ERROR;
                        }
                        yield return null;
                    }
                    error = _result != Result.Succeeded;
                }
            }
            else
            {
                _result = Result.RankingModuleIsInvalid;
                error = false;
            }
            Singleton<SystemUIManager>.Instance.SetConnectingDisp(false);
            _finish = true;
            yield break;

        // Error exit: opens the error window, hides the connecting indicator and waits for the
        // user's choice. It then waits until the window has finished hiding before setting
        // _finish, so callers don't see completion while the window is still on screen.
        LABEL_SEND_ERROR:
            AudioManager.Instance.PlaySE(UI_SE.WINDOW_OPEN);
            Singleton<SystemUIManager>.Instance.OpenErrorWindow(212, ErrorTextID, 160, TMPro.TextAlignmentOptions.Center);
            Singleton<SystemUIManager>.Instance.SetConnectingDisp(false);
            while (Singleton<SystemUIManager>.Instance.GetErrorDecideState() == ErrorWindowUI.DECIDE_STATE.NONE)
            {
                yield return null;
            }
            Singleton<SystemUIManager>.Instance.CloseErrorWindow();
            while (!Singleton<SystemUIManager>.Instance.IsHideErrorWindow())
            {
                yield return null;
            }
            _finish = true;
        }

        /// <summary>
        /// An area that GetCategory can't map becomes Category.None.
        /// </summary>
        public void UploadScore(int areaID, int playerNum, uint score, ulong clearStage)
        {
            UploadScore(
                GetCategory(areaID, playerNum)
                , score,  clearStage);
        }
        public void UploadScore(Category category, uint score, ulong clearStage)
        {
            StartCoroutine(CO_UploadScore(category , score, clearStage));
        }
        public void Trace()
        {
        }
        /// <summary>
        /// waitSecind is the pause between upload stages; timeOutSecond caps the total polling time
        /// of one coroutine.
        /// </summary>
        float waitSecind = 1.0f;
        float timeOutSecond = 45.0f;

        /// <summary>
        /// Stages: fetch the own entry, pause, upload with KeepBest, pause, and, for the two
        /// challenge boards only, fetch the own entry again to compute _ratio. If Steam reported a
        /// changed best, the high-score window is shown last. TimeOutTimer is shared by every
        /// stage.
        /// </summary>
        IEnumerator CO_UploadScore(Category category, uint score, ulong clearStage)
        {
            int ErrorTextID = 277;
            float TimeOutTimer = 0.0f;

            _finish = false;
            // Cleared here so a value left from an earlier upload can't open the high-score
            // window.
            _upload_finish = false;

            bool error = false;

            //完了、エラーウィンドウがインスタンスするまで接続中表示
            Singleton<SystemUIManager>.Instance.SetConnectingDisp(true);
            //接続してからランキングデータをとりにいくまで接続中を表示しない
            yield return new WaitForSeconds(2.0f);

            if (!SteamUser.BLoggedOn())
            {
                ErrorTextID = 395; // Steamにログインしていません。
                goto LABEL_SEND_ERROR;
            }
            if (!error)
            {
                //スラ取ランキングを処理する
                _request_finish = false;
                Request_GetUsersRanks(category);

                while (!_request_finish)
                {
                    TimeOutTimer += Time.deltaTime;
                    if (!SteamUser.BLoggedOn())
                    {
                        ErrorTextID = 395; // Steamにログインしていません。
                        goto LABEL_SEND_ERROR;
                    }
                    if (timeOutSecond < TimeOutTimer)
                    {
                        goto LABEL_SEND_ERROR;
                    }
                    yield return null;
                }
            }
            yield return new WaitForSeconds(waitSecind);
            bool scoreUploadError = false;

            if (!error && !scoreUploadError)
            {
                //スコアをアップロードする
                _request_finish = false;
                Request_UploadScore(category, score);

                while (!_request_finish)
                {
                    TimeOutTimer += Time.deltaTime;
                    if (!SteamUser.BLoggedOn())
                    {
                        ErrorTextID = 395; // Steamにログインしていません。
                        goto LABEL_SEND_ERROR;
                    }
                    if (timeOutSecond < TimeOutTimer)
                    {
                        goto LABEL_SEND_ERROR;
                    }
                    yield return null;
                }
            }

            //アップロード間でも通信を行うのでそれを待つ
            yield return new WaitForSeconds(waitSecind);

            if (category == Category.ChallengeSolo ||
                category == Category.ChallengeMulti)
            {
                if (!error)
                {
                    //アップロードしたスコアのランキング判断をとるために
                    //自分のデータを再取得
                    _request_finish = false;
                    Request_GetUsersRanks(category);

                    while (!_request_finish)
                    {
                        TimeOutTimer += Time.deltaTime;
                        if (!SteamUser.BLoggedOn())
                        {
                            ErrorTextID = 395; // Steamにログインしていません。
                            goto LABEL_SEND_ERROR;
                        }
                        if (timeOutSecond < TimeOutTimer)
                        {
                            goto LABEL_SEND_ERROR;
                        }
                        yield return null;
                    }
                }

                if (!error)
                {
                    //もしスコアアップしていれば
                    if ( GetRankingDataOwn().m_nScore > 0)
                    {
                        uint Rank = (uint)GetRankingDataOwn().m_nGlobalRank;
                        //ランキングの割合を出しておく
                        _ratio = (float)( Rank / m_rankingNum);
                        _ratio = Mathf.Clamp01(_ratio);
                    }
                }
            }

            yield return new WaitForSeconds(waitSecind);

            //エラーウィンドウがインスタンスするまで接続中表示
            Singleton<SystemUIManager>.Instance.SetConnectingDisp(false);

            // Shown only when OnUploadScore reported a changed best; otherwise the coroutine ends
            // without a window.
            if (_upload_finish)
            {
                AudioManager.Instance.PlaySE(UI_SE.WINDOW_OPEN);
                Singleton<SystemUIManager>.Instance.OpenErrorWindow(212, 274/*新しいハイスコアを登録しました*/
                                                                    , 160, TMPro.TextAlignmentOptions.Center);
                while (Singleton<SystemUIManager>.Instance.GetErrorDecideState() == ErrorWindowUI.DECIDE_STATE.NONE)
                {
                    yield return null;
                }
                Singleton<SystemUIManager>.Instance.CloseErrorWindow();
                while (!Singleton<SystemUIManager>.Instance.IsHideErrorWindow())
                {
                    yield return null;
                }
            }
            _finish = true;
            yield break;

        // The same error exit as in CO_GetRankingData.
        LABEL_SEND_ERROR:
            AudioManager.Instance.PlaySE(UI_SE.WINDOW_OPEN);
            Singleton<SystemUIManager>.Instance.OpenErrorWindow(212, ErrorTextID, 160, TMPro.TextAlignmentOptions.Center);
            Singleton<SystemUIManager>.Instance.SetConnectingDisp(false);
            while (Singleton<SystemUIManager>.Instance.GetErrorDecideState() == ErrorWindowUI.DECIDE_STATE.NONE)
            {
                yield return null;
            }
            Singleton<SystemUIManager>.Instance.CloseErrorWindow();
            while (!Singleton<SystemUIManager>.Instance.IsHideErrorWindow())
            {
                yield return null;
            }
            Singleton<SystemUIManager>.Instance.SetConnectingDisp(false);

            _finish = true;
        }

        private Result _result = Result.Succeeded;
        private float _ratio = -1.0f;
        /// <summary>
        /// Starts true so IsFinished reports idle before any request.
        /// </summary>
        private bool _finish = true;

        /// <summary>
        /// Succeeded is -1 and Wait is 0; the coroutines compare _result only against Succeeded.
        /// </summary>
        public enum Result
        {
            Succeeded                   = -1,
            Wait                        = 0,
            RankingModuleIsInvalid      = 1,
            CommunicationSettingIsFalse = 2,
            WaitForAnotherRequest       = 3,
            AsyncError                  = 4,
        };

    };
}
