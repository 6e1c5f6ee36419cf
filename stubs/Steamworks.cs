// Stand-in for the Steamworks.NET API and the Steam client behind it, kept in memory for the run.
// SteamStandIn holds the client's settings (app ID, running, logged on, achievement texts).
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamStandIn
    {
        public static uint appId = 480;
        public static bool running = true;
        public static bool loggedOn = true;
        /// <summary>Achievement display attributes, keyed "ACH_ID.name" or "ACH_ID.desc".</summary>
        public static readonly Dictionary<string, string> displayAttributes = new Dictionary<string, string>();
        internal static readonly Dictionary<string, int> intStats = new Dictionary<string, int>();
        internal static readonly Dictionary<string, float> floatStats = new Dictionary<string, float>();
        internal static readonly Dictionary<string, (double count, double length)> rates = new Dictionary<string, (double, double)>();
        internal static readonly HashSet<string> achieved = new HashSet<string>();
        internal static readonly List<string> unstored = new List<string>();
        internal static readonly List<Action> pending = new List<Action>();

        /// <summary>A new run of the client: its settings, stats and callbacks start over.</summary>
        public static void Reset()
        {
            appId = 480;
            running = loggedOn = true;
            displayAttributes.Clear();
            intStats.Clear();
            floatStats.Clear();
            rates.Clear();
            achieved.Clear();
            unstored.Clear();
            pending.Clear();
            Callback<UserStatsReceived_t>.handlers.Clear();
            Callback<UserStatsStored_t>.handlers.Clear();
            Callback<UserAchievementStored_t>.handlers.Clear();
        }
    }

    public struct AppId_t
    {
        public uint m_AppId;
    }

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidState = 11,
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
    }

    /// <summary>Handlers of one reply type; replies reach them at the next SteamAPI.RunCallbacks.</summary>
    public class Callback<T>
    {
        internal static readonly List<Action<T>> handlers = new List<Action<T>>();

        public static Callback<T> Create(Action<T> func)
        {
            handlers.Add(func);
            return new Callback<T>();
        }

        internal static void Post(T reply) => SteamStandIn.pending.Add(() => Array.ForEach(handlers.ToArray(), handler => handler(reply)));
    }

    public static class SteamAPI
    {
        /// <summary>
        /// Returns the running setting and starts nothing, where SteamAPI.Init connects to the
        /// Steam client and fails without one.
        /// </summary>
        public static bool Init() => SteamStandIn.running;

        public static void RunCallbacks()
        {
            Action[] replies = SteamStandIn.pending.ToArray();
            SteamStandIn.pending.Clear();
            Array.ForEach(replies, reply => reply());
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() => new AppId_t { m_AppId = SteamStandIn.appId };
    }

    public static class SteamUser
    {
        public static bool BLoggedOn() => SteamStandIn.loggedOn;
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            Callback<UserStatsReceived_t>.Post(new UserStatsReceived_t { m_nGameID = SteamStandIn.appId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        /// <summary>A stat that was never set reads 0.</summary>
        public static bool GetStat(string pchName, out int pData)
        {
            // Every name succeeds here and an unset one reads 0, where Steamworks returns false
            // for a stat the app does not define or before the user's stats are received.
            SteamStandIn.intStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            SteamStandIn.floatStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            SteamStandIn.intStats[pchName] = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData)
        {
            SteamStandIn.floatStats[pchName] = fData;
            return true;
        }

        /// <summary>The stat becomes the average of all that was given: total count over total length.</summary>
        public static bool UpdateAvgRateStat(string pchName, float flCountThisSession, double dSessionLength)
        {
            SteamStandIn.rates.TryGetValue(pchName, out var rate);
            rate = (rate.count + flCountThisSession, rate.length + dSessionLength);
            SteamStandIn.rates[pchName] = rate;
            SteamStandIn.floatStats[pchName] = (float)(rate.count / rate.length);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = SteamStandIn.achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            // Any name is accepted here, where Steamworks returns false for an achievement the app
            // does not define; setting one twice queues only one stored reply.
            if (SteamStandIn.achieved.Add(pchName))
            {
                SteamStandIn.unstored.Add(pchName);
            }
            return true;
        }

        public static string GetAchievementDisplayAttribute(string pchName, string pchKey) =>
            SteamStandIn.displayAttributes.TryGetValue(pchName + "." + pchKey, out string value) ? value : "";

        /// <summary>Answers with UserAchievementStored_t for each achievement newly set, then UserStatsStored_t.</summary>
        public static bool StoreStats()
        {
            SteamStandIn.unstored.ForEach(_ => Callback<UserAchievementStored_t>.Post(new UserAchievementStored_t { m_nGameID = SteamStandIn.appId }));
            SteamStandIn.unstored.Clear();
            Callback<UserStatsStored_t>.Post(new UserStatsStored_t { m_nGameID = SteamStandIn.appId, m_eResult = EResult.k_EResultOK });
            return true;
        }
    }
}
