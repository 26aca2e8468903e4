// Stand-in for Steamworks.NET's SteamAPI, SteamUser, SteamFriends, SteamApps and SteamUtils: a local user who is
// logged on once SteamAPI.Init ran. Name from STEAM_USER_NAME (default "Player"), language from STEAM_LANGUAGE
// (default "english"), app id from STEAM_APP_ID (default 480). Other users' names come from the Workshop item
// files and the leaderboard file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool s_initialized;

        public static bool Init()
        {
            // A new client session reads the user's stats from the file again.
            SteamUserStats.ClearSession();
            s_initialized = true;
            return true;
        }

        public static void Shutdown()
        {
            s_initialized = false;
            SteamCallbackQueue.Clear();
        }

        public static void RunCallbacks()
        {
            SteamCallbackQueue.Run();
        }
    }

    public static class SteamUser
    {
        public static bool BLoggedOn()
        {
            return SteamAPI.s_initialized;
        }

        public static CSteamID GetSteamID()
        {
            return new CSteamID(SteamLocalUser.SteamID);
        }
    }

    public static class SteamFriends
    {
        // Users whose persona was already requested in this session.
        private static readonly HashSet<ulong> s_requested = new HashSet<ulong>();

        public static string GetPersonaName()
        {
            return SteamLocalUser.Name;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend.m_SteamID == 0)
            {
                return "";
            }
            if (steamIDFriend.m_SteamID == SteamLocalUser.SteamID)
            {
                return SteamLocalUser.Name;
            }
            string name = SteamUGC.FindOwnerName(steamIDFriend.m_SteamID) ?? SteamUserStats.FindEntryName(steamIDFriend.m_SteamID);
            return string.IsNullOrEmpty(name) ? "[unknown]" : name;
        }

        // True when the user's information is being fetched: a PersonaStateChange_t follows on the next
        // RunCallbacks. False when it is already at hand (the local user, or a user requested before).
        public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly)
        {
            if (steamIDUser.m_SteamID == SteamLocalUser.SteamID || !s_requested.Add(steamIDUser.m_SteamID))
            {
                return false;
            }
            SteamCallbackQueue.PostCallback(new PersonaStateChange_t
            {
                m_ulSteamID = steamIDUser.m_SteamID,
                m_nChangeFlags = EPersonaChange.k_EPersonaChangeName,
            });
            return true;
        }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            return SteamLocalUser.Language;
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(SteamLocalUser.AppId);
        }
    }

    // The stand-in's local user and its settings, read from the environment on each use.
    internal static class SteamLocalUser
    {
        public static string Name => Setting("STEAM_USER_NAME", "Player");

        public static string Language => Setting("STEAM_LANGUAGE", "english");

        public static uint AppId => uint.TryParse(Setting("STEAM_APP_ID", "480"), out uint id) ? id : 480u;

        // An individual account in the public universe (76561197960265728 + account id); the account id is a
        // FNV-1a hash of the user name, so each name is its own user with its own stats.
        public static ulong SteamID
        {
            get
            {
                uint hash = 2166136261;
                foreach (char c in Name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return 76561197960265728UL + (hash == 0 ? 1u : hash);
            }
        }

        private static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }

    // JSON files of the stand-in under persistentDataPath.
    internal static class SteamFiles
    {
        public static string PathOf(string name)
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, name);
        }

        public static T Read<T>(string path) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
            }
            catch (Exception e) when (e is JsonException || e is IOException)
            {
                UnityEngine.Debug.LogWarning("Steam stand-in: cannot read " + path + ": " + e.Message);
                return null;
            }
        }

        public static void Write(string path, object value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
