/*
 * Mirrors one Steam stat and thirteen Steam achievements in local tables and keeps them in step
 * with the Steam client. OnEnable builds the tables, registers three Steam callbacks and asks
 * Steam for the current values. When the answer arrives for this app, OnUserStatsReceived fills
 * the tables, sets m_bInitialized and raises StatLoadEvent. All getters and writers check that
 * flag, so they return null or false until that first successful load. Writes go through
 * StoreStats or SetAchievement, and Steam reports their outcome later through OnUserStatsStored or
 * OnAchievementStored.
 */
using UnityEngine;
using Steamworks;

/// <summary>
/// The stat type picks the Steam call used to read and write a stat: int overloads for STAT_INT,
/// float overloads for the other two.
/// </summary>
public enum EStatTypes
{
    STAT_INT = 0,
    STAT_FLOAT = 1,
    STAT_AVGRATE = 2,
}

public class Stat_t
{
    public int m_ID;
    public EStatTypes m_eStatType;
    public string m_pchStatName;
    public int m_iValue;
    public float m_flValue;
    /// <summary>
    /// Used only by STAT_AVGRATE stats, and only in StoreStats, as the values for the rate update.
    /// </summary>
    public float m_flAvgNumerator;
    public float m_flAvgDenominator;
}

public class Achievement_t
{
    public int m_eAchievementID;
    public string m_pchAchievementID;
    public string m_rgchName;
    public string m_rgchDescription;
    public bool m_bAchieved;
    public int m_iIconImage;
}

class SteamStats : MonoBehaviour
{

    /// <summary>
    /// Held in fields so the callback objects stay referenced while this component lives.
    /// </summary>
    private Callback<UserStatsReceived_t> m_CallbackUserStatsReceived;
    private Callback<UserStatsStored_t> m_CallbackUserStatsStored;
    private Callback<UserAchievementStored_t> m_CallbackAchievementStored;

    /// <summary>
    /// Stays 0 when Steam is not initialized. The callbacks compare it with each result's game ID,
    /// so results for any other app are ignored.
    /// </summary>
    private ulong m_iAppID;
    private Stat_t[] m_pStats;
    /// <summary>
    /// Cleared on every enable and set only after a successful load. It gates every public read and
    /// write.
    /// </summary>
    private bool m_bInitialized;
    private Achievement_t[] m_pAchievements;

    //events:
    public static event EventBase.EventDelegate StatLoadEvent;

    /// <summary>
    /// Linear search by m_ID. With the table below, id 2 returns the "stat_level" entry, while any
    /// other id, or any id before the first load, returns null.
    /// </summary>
    public Stat_t GetStatByID(int id)
    {
        if (m_bInitialized)
        {
            for (int i = 0; i < m_pStats.Length; i++)
            {
                if (m_pStats[i].m_ID == id)
                    return m_pStats[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Runs again on each enable. The tables are rebuilt with zero values and the flag is reset, so
    /// data is requested once more.
    /// </summary>
    void OnEnable()
    {
        //create data for use
        m_pStats    = new Stat_t[]
        {
            new Stat_t() { m_ID = 2, m_eStatType = EStatTypes.STAT_INT, m_pchStatName = "stat_level", }
        };

        m_pAchievements = new Achievement_t[]
        {
            new Achievement_t() { m_eAchievementID = 0, m_pchAchievementID = "ACH_FINISH_THE_PROLOGUE" },
            new Achievement_t() { m_eAchievementID = 1, m_pchAchievementID = "ACH_FINISH_CHAPTER_ONE" },
            new Achievement_t() { m_eAchievementID = 2, m_pchAchievementID = "ACH_FINISH_CHAPTER_TWO" },
            new Achievement_t() { m_eAchievementID = 3, m_pchAchievementID = "ACH_FINISH_CHAPTER_THREE" },
            new Achievement_t() { m_eAchievementID = 4, m_pchAchievementID = "ACH_FIND_CAN_ONE" },
            new Achievement_t() { m_eAchievementID = 5, m_pchAchievementID = "ACH_FIND_CAN_TWO" },
            new Achievement_t() { m_eAchievementID = 6, m_pchAchievementID = "ACH_FIND_CAN_THREE" },
            new Achievement_t() { m_eAchievementID = 7, m_pchAchievementID = "ACH_FIND_CAN_FOUR" },
            new Achievement_t() { m_eAchievementID = 8, m_pchAchievementID = "ACH_FIND_CAN_FIVE" },
            new Achievement_t() { m_eAchievementID = 9, m_pchAchievementID = "ACH_FIND_CAN_SIX" },
            new Achievement_t() { m_eAchievementID = 10, m_pchAchievementID = "ACH_FIND_CAN_SEVEN" },
            new Achievement_t() { m_eAchievementID = 11, m_pchAchievementID = "ACH_FIND_CAN_EIGHT" },
            new Achievement_t() { m_eAchievementID = 12, m_pchAchievementID = "ACH_FIND_CAN_NINE" },
        };

        m_bInitialized = false;

        // Without Steam, no callbacks are registered, so the flag stays false and this component
        // stays inert.
        if (SteamManager.Initialized)
        {
            m_iAppID = SteamUtils.GetAppID().m_AppId;
            m_CallbackUserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            m_CallbackUserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            m_CallbackAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
            Debug.Log("m_CallbackUserStatsReceived set ");
            // Asynchronous: the values arrive later through OnUserStatsReceived, not as this
            // call's result.
            RequestStats();
            
        }

        // Keeps the GameObject across scene loads, so the loaded values survive level reloads.
        DontDestroyOnLoad(this);
    }

    private void OnAchievementStored(UserAchievementStored_t userAchievementStoredT)
    {
        if (m_iAppID == userAchievementStoredT.m_nGameID)
        {
            Debug.Log("Stored Achievement for Steam");
        }
    }

    private void OnUserStatsStored(UserStatsStored_t userStatsStoredT)
    {
        if (m_iAppID == userStatsStoredT.m_nGameID)
        {
            if (userStatsStoredT.m_eResult == EResult.k_EResultOK)
            {
                Debug.Log("StoreStats - success");
            } else if (userStatsStoredT.m_eResult == EResult.k_EResultInvalidState)
            {
                Debug.Log("StoreStats - some failed to validate");
                UserStatsReceived_t userStatsReceivedT = new UserStatsReceived_t() { m_eResult = EResult.k_EResultOK, m_nGameID = m_iAppID };
                OnUserStatsReceived(userStatsReceivedT);
            } else
            {
                Debug.Log("StoreStats - failed, " + userStatsStoredT.m_eResult);
            }
        }
    }

    /// <summary>
    /// Shared by the real Steam callback and the synthetic call from OnUserStatsStored.
    /// </summary>
    private void OnUserStatsReceived(UserStatsReceived_t userStatsReceivedT)
    {
        Debug.Log("Received stats and achievements from Steam" + userStatsReceivedT.m_nGameID);
        if (m_iAppID == userStatsReceivedT.m_nGameID)
        {
            if (userStatsReceivedT.m_eResult == EResult.k_EResultOK)
            {
                Debug.Log("Received stats and achievements from Steam");

                for (int i = 0; i < m_pStats.Length; i++)
                {
                    Stat_t stat = m_pStats[i];
                    switch (stat.m_eStatType)
                    {
                        case EStatTypes.STAT_INT:
                            {
                                // Writes straight into the Stat_t object, which is a class, so the
                                // table entry itself is updated.
                                SteamUserStats.GetStat(stat.m_pchStatName, out stat.m_iValue);
                                break;
                            }
                        case EStatTypes.STAT_FLOAT:
                        case EStatTypes.STAT_AVGRATE:
                            {
                                SteamUserStats.GetStat(stat.m_pchStatName, out stat.m_flValue);
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }

                for (int i = 0; i < m_pAchievements.Length; i++)
                {
                    Achievement_t achievement = m_pAchievements[i];

                    // Also reads each achievement's display name and description for local use.
                    SteamUserStats.GetAchievement(achievement.m_pchAchievementID, out achievement.m_bAchieved);
                    achievement.m_rgchName = SteamUserStats.GetAchievementDisplayAttribute(achievement.m_pchAchievementID, "name");
                    achievement.m_rgchDescription = SteamUserStats.GetAchievementDisplayAttribute(achievement.m_pchAchievementID, "desc");
                }

                m_bInitialized = true;

                if (StatLoadEvent != null)
                {
                    // Raised with a null sender each time a load succeeds, including reloads after
                    // a rejected store.
                    StatLoadEvent.Invoke(null, EventBase.EventType.STEAM_STAT_LOADED);
                }
            }
            else
            {
                Debug.Log("RequestStats - failed, " + userStatsReceivedT.m_eResult);
            }
        }
    }


    /// <summary>
    /// Returns false when Steam is down or the user is offline. Otherwise it returns whether the
    /// request was sent.
    /// </summary>
    public bool RequestStats()
    {
        if (SteamManager.Initialized)
        {
            if (!SteamUser.BLoggedOn())
            {
                Debug.Log("BLoggedOn false");
                return false;
            }

            // Request user stats.
            return SteamUserStats.RequestCurrentStats();
        }
        Debug.Log("RequestStats last false");
        return false;
    }

    /// <summary>
    /// Copies every local stat into Steam, then uploads them in one StoreStats call. The return
    /// value only reports whether the upload was queued.
    /// </summary>
    public bool StoreStats()
    {
        if (m_bInitialized)
        {
            for (int i = 0; i < m_pStats.Length; i++)
            {
                Stat_t stat = m_pStats[i];
                switch (stat.m_eStatType)
                {
                    case EStatTypes.STAT_INT:
                        {
                            SteamUserStats.SetStat(stat.m_pchStatName, stat.m_iValue);
                            break;
                        }
                    case EStatTypes.STAT_FLOAT:
                        {
                            SteamUserStats.SetStat(stat.m_pchStatName, stat.m_flValue);
                            break;
                        }
                    case EStatTypes.STAT_AVGRATE:
                        {
                            // For an average-rate stat, the numerator and denominator are sent,
                            // then the averaged value that Steam computes is read back into
                            // m_flValue.
                            SteamUserStats.UpdateAvgRateStat(stat.m_pchStatName, stat.m_flAvgNumerator, stat.m_flAvgDenominator);
                            //The averaged result is calculated for us
                            SteamUserStats.GetStat(stat.m_pchStatName, out stat.m_flValue);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }

            return SteamUserStats.StoreStats();
        }
        return false;
    }

    /// <summary>
    /// Unlocks the achievement on Steam and stores at once, but it leaves the local m_bAchieved
    /// unchanged until the next load.
    /// </summary>
    public bool SetAchievement(string ID)
    {
        if (m_bInitialized)
        {
            SteamUserStats.SetAchievement(ID);
            return SteamUserStats.StoreStats();
        }
        return false;
    }

    public Achievement_t GetAchievement(string ID)
    {
        if (m_bInitialized)
        {
            for (int i = 0; i < m_pAchievements.Length; i++)
            {
                // String == compares by value, so the ID must match the API name exactly,
                // including case.
                if (m_pAchievements[i].m_pchAchievementID == ID)
                    return m_pAchievements[i];
            }
        }

        return null;
    }


}
