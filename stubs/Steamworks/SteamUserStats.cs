// Stand-in for Steamworks.NET's SteamUserStats: achievements kept per user in <persistentDataPath>/steam_stats.json
// (written by StoreStats); leaderboards kept in <persistentDataPath>/steam_leaderboards.json (find, upload
// keeping the best or forcing, download global by rank / around the user / friends = the local user / for users).
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Steamworks
{
    public static class SteamUserStats
    {
        // ---- achievements ----

        private sealed class UserStats
        {
            public Dictionary<string, bool> achievements = new Dictionary<string, bool>();
        }

        private static string StatsPath => SteamFiles.PathOf("steam_stats.json");

        // The current user's achievements as set in this session (loaded from the file on first use).
        private static ulong s_statsUser;
        private static UserStats s_stats;

        internal static void ClearSession()
        {
            s_stats = null;
        }

        private static UserStats CurrentStats()
        {
            ulong user = SteamLocalUser.SteamID;
            if (s_stats == null || s_statsUser != user)
            {
                var all = SteamFiles.Read<Dictionary<string, UserStats>>(StatsPath);
                s_stats = all != null && all.TryGetValue(user.ToString(), out var stats) && stats != null ? stats : new UserStats();
                s_stats.achievements ??= new Dictionary<string, bool>();
                s_statsUser = user;
            }
            return s_stats;
        }

        public static bool SetAchievement(string pchName)
        {
            if (string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            // Any non-empty name is accepted and set here. Steam instead returns false for a name
            // that is not defined for the app.
            CurrentStats().achievements[pchName] = true;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            // A name that was never set, even one Steam does not know, gives true here with
            // pbAchieved false. Steam returns false for a name that is not defined for the app.
            pbAchieved = CurrentStats().achievements.TryGetValue(pchName, out bool achieved) && achieved;
            return true;
        }

        public static bool StoreStats()
        {
            var stats = CurrentStats();
            var all = SteamFiles.Read<Dictionary<string, UserStats>>(StatsPath) ?? new Dictionary<string, UserStats>();
            all[s_statsUser.ToString()] = stats;
            // The file is written at once and no UserStatsStored_t callback is posted. In Steam,
            // storing is asynchronous and reports its result through that callback.
            SteamFiles.Write(StatsPath, all);
            return true;
        }

        // ---- leaderboards ----

        private sealed class BoardFile
        {
            public List<Board> leaderboards = new List<Board>();
        }

        private sealed class Board
        {
            public string name;
            [JsonConverter(typeof(StringEnumConverter))]
            public ELeaderboardSortMethod sortMethod = ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending;
            [JsonConverter(typeof(StringEnumConverter))]
            public ELeaderboardDisplayType displayType = ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric;
            // In upload order: among equal scores the earlier upload ranks higher.
            public List<BoardEntry> entries = new List<BoardEntry>();
        }

        private sealed class BoardEntry
        {
            public ulong steamId;
            public string name;
            public int score;
            public int[] details = new int[0];
        }

        private sealed class Downloaded
        {
            public LeaderboardEntry_t Entry;
            public int[] Details;
        }

        private static string BoardsPath => SteamFiles.PathOf("steam_leaderboards.json");

        // Handle n names s_boardNames[n - 1].
        private static readonly List<string> s_boardNames = new List<string>();
        private static readonly Dictionary<ulong, List<Downloaded>> s_downloads = new Dictionary<ulong, List<Downloaded>>();
        private static ulong s_nextDownload = 1;
        private const int MaxKeptDownloads = 64;

        private static BoardFile LoadBoards()
        {
            // Until the first upload the boards are the ones configured for the app on the server.
            var file = SteamFiles.Read<BoardFile>(BoardsPath)
                ?? SteamFiles.Read<BoardFile>(Path.Combine(AppContext.BaseDirectory, "steam_app_leaderboards.json")) ?? new BoardFile();
            file.leaderboards ??= new List<Board>();
            file.leaderboards.RemoveAll(b => b == null || string.IsNullOrEmpty(b.name));
            foreach (var board in file.leaderboards)
            {
                board.entries ??= new List<BoardEntry>();
                board.entries.RemoveAll(e => e == null);
                foreach (var entry in board.entries)
                {
                    entry.details ??= new int[0];
                }
            }
            return file;
        }

        private static SteamLeaderboard_t HandleOf(string name)
        {
            int index = s_boardNames.IndexOf(name);
            if (index < 0)
            {
                s_boardNames.Add(name);
                index = s_boardNames.Count - 1;
            }
            return new SteamLeaderboard_t((ulong)index + 1);
        }

        private static string NameOf(SteamLeaderboard_t handle)
        {
            ulong n = handle.m_SteamLeaderboard;
            return n >= 1 && n <= (ulong)s_boardNames.Count ? s_boardNames[(int)n - 1] : null;
        }

        private static Board BoardOf(BoardFile file, SteamLeaderboard_t handle)
        {
            string name = NameOf(handle);
            return name == null ? null : file.leaderboards.FirstOrDefault(b => b.name == name);
        }

        // Entries best first, by the board's sort method (None sorts as Descending).
        private static List<BoardEntry> Ranked(Board board)
        {
            if (board.sortMethod == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending)
            {
                return board.entries.OrderBy(e => e.score).ToList();
            }
            return board.entries.OrderByDescending(e => e.score).ToList();
        }

        private static int RankOf(Board board, ulong steamId)
        {
            return Ranked(board).FindIndex(e => e.steamId == steamId) + 1;
        }

        private static bool IsBetter(Board board, int score, int than)
        {
            return board.sortMethod == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? score < than : score > than;
        }

        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            var board = LoadBoards().leaderboards.FirstOrDefault(b => b.name == pchLeaderboardName);
            return SteamCallbackQueue.PostCallResult(new LeaderboardFindResult_t
            {
                m_hSteamLeaderboard = board != null ? HandleOf(board.name) : new SteamLeaderboard_t(0),
                m_bLeaderboardFound = (byte)(board != null ? 1 : 0),
            });
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod,
            int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            if (NameOf(hSteamLeaderboard) == null)
            {
                return SteamAPICall_t.Invalid;
            }
            var result = new LeaderboardScoreUploaded_t
            {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_nScore = nScore,
            };
            var file = LoadBoards();
            var board = BoardOf(file, hSteamLeaderboard);
            if (board == null || eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodNone)
            {
                return SteamCallbackQueue.PostCallResult(result);
            }

            ulong user = SteamLocalUser.SteamID;
            var old = board.entries.FirstOrDefault(e => e.steamId == user);
            result.m_nGlobalRankPrevious = old != null ? RankOf(board, user) : 0;
            bool replace = old == null
                || eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate
                || IsBetter(board, nScore, old.score);
            if (replace)
            {
                // The detail count is not capped here. Steam accepts no more than
                // k_cLeaderboardDetailsMax details per entry.
                int count = Math.Max(0, Math.Min(cScoreDetailsCount, pScoreDetails?.Length ?? 0));
                var details = new int[count];
                if (count > 0)
                {
                    Array.Copy(pScoreDetails, details, count);
                }
                result.m_bScoreChanged = (byte)(old == null || old.score != nScore ? 1 : 0);
                if (old != null)
                {
                    board.entries.Remove(old);
                }
                board.entries.Add(new BoardEntry
                {
                    steamId = user,
                    name = SteamLocalUser.Name,
                    score = nScore,
                    details = details,
                });
                SteamFiles.Write(BoardsPath, file);
            }
            result.m_bSuccess = 1;
            result.m_nGlobalRankNew = RankOf(board, user);
            return SteamCallbackQueue.PostCallResult(result);
        }

        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest,
            int nRangeStart, int nRangeEnd)
        {
            if (NameOf(hSteamLeaderboard) == null)
            {
                return SteamAPICall_t.Invalid;
            }
            var board = BoardOf(LoadBoards(), hSteamLeaderboard);
            var ranked = board != null ? Ranked(board) : new List<BoardEntry>();
            ulong user = SteamLocalUser.SteamID;
            int first;
            int last;
            switch (eLeaderboardDataRequest)
            {
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
                    // Ranks nRangeStart..nRangeEnd, 1-based and inclusive.
                    first = Math.Max(1, nRangeStart);
                    last = nRangeEnd;
                    break;
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser:
                {
                    // Offsets from the user's rank, e.g. -4..5; nothing when the user has no entry.
                    int rank = ranked.FindIndex(e => e.steamId == user) + 1;
                    first = rank == 0 ? 1 : Math.Max(1, rank + nRangeStart);
                    last = rank == 0 ? 0 : rank + nRangeEnd;
                    break;
                }
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends:
                {
                    // The local user has no friends here: only their own entry.
                    int rank = ranked.FindIndex(e => e.steamId == user) + 1;
                    first = rank == 0 ? 1 : rank;
                    last = rank;
                    break;
                }
                default:
                    first = 1;
                    last = 0;
                    break;
            }
            var rows = new List<Downloaded>();
            for (int rank = first; rank <= last && rank <= ranked.Count; rank++)
            {
                rows.Add(ToDownloaded(ranked[rank - 1], rank));
            }
            return PostDownload(hSteamLeaderboard, rows);
        }

        public static SteamAPICall_t DownloadLeaderboardEntriesForUsers(SteamLeaderboard_t hSteamLeaderboard, CSteamID[] prgUsers, int cUsers)
        {
            if (NameOf(hSteamLeaderboard) == null)
            {
                return SteamAPICall_t.Invalid;
            }
            var board = BoardOf(LoadBoards(), hSteamLeaderboard);
            var ranked = board != null ? Ranked(board) : new List<BoardEntry>();
            var wanted = new HashSet<ulong>((prgUsers ?? new CSteamID[0]).Take(Math.Max(0, cUsers)).Select(u => u.m_SteamID));
            var rows = new List<Downloaded>();
            for (int i = 0; i < ranked.Count; i++)
            {
                if (wanted.Contains(ranked[i].steamId))
                {
                    rows.Add(ToDownloaded(ranked[i], i + 1));
                }
            }
            return PostDownload(hSteamLeaderboard, rows);
        }

        private static Downloaded ToDownloaded(BoardEntry entry, int rank)
        {
            return new Downloaded
            {
                Entry = new LeaderboardEntry_t
                {
                    m_steamIDUser = new CSteamID(entry.steamId),
                    m_nGlobalRank = rank,
                    m_nScore = entry.score,
                    m_cDetails = entry.details.Length,
                },
                Details = (int[])entry.details.Clone(),
            };
        }

        private static SteamAPICall_t PostDownload(SteamLeaderboard_t board, List<Downloaded> rows)
        {
            ulong handle = s_nextDownload++;
            s_downloads[handle] = rows;
            s_downloads.Remove(handle - MaxKeptDownloads);
            return SteamCallbackQueue.PostCallResult(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = board,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(handle),
                m_cEntryCount = rows.Count,
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index,
            out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = default;
            if (!s_downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out var rows) || index < 0 || index >= rows.Count)
            {
                return false;
            }
            var row = rows[index];
            pLeaderboardEntry = row.Entry;
            if (pDetails != null)
            {
                int count = Math.Min(row.Details.Length, Math.Min(cDetailsMax, pDetails.Length));
                if (count > 0)
                {
                    Array.Copy(row.Details, pDetails, count);
                }
            }
            return true;
        }

        public static int GetLeaderboardEntryCount(SteamLeaderboard_t hSteamLeaderboard)
        {
            var board = BoardOf(LoadBoards(), hSteamLeaderboard);
            return board?.entries.Count ?? 0;
        }

        public static string GetLeaderboardName(SteamLeaderboard_t hSteamLeaderboard)
        {
            return NameOf(hSteamLeaderboard) ?? "";
        }

        public static ELeaderboardSortMethod GetLeaderboardSortMethod(SteamLeaderboard_t hSteamLeaderboard)
        {
            var board = BoardOf(LoadBoards(), hSteamLeaderboard);
            return board?.sortMethod ?? ELeaderboardSortMethod.k_ELeaderboardSortMethodNone;
        }

        public static ELeaderboardDisplayType GetLeaderboardDisplayType(SteamLeaderboard_t hSteamLeaderboard)
        {
            var board = BoardOf(LoadBoards(), hSteamLeaderboard);
            return board?.displayType ?? ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNone;
        }

        // The name a leaderboard entry was uploaded under, for SteamFriends; null when none.
        internal static string FindEntryName(ulong steamId)
        {
            var file = SteamFiles.Read<BoardFile>(BoardsPath);
            return file?.leaderboards?
                .Where(b => b?.entries != null)
                .SelectMany(b => b.entries)
                .FirstOrDefault(e => e != null && e.steamId == steamId && !string.IsNullOrEmpty(e.name))?.name;
        }
    }
}
