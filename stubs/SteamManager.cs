// Stand-in for SteamManager, the behaviour that starts the Steam client (see Steamworks.cs) and
// pumps its callbacks each frame.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;
    private bool m_bInitialized;

    /// <summary>True when the level holds a SteamManager and the client started, whatever the wake order.</summary>
    public static bool Initialized
    {
        get
        {
            if (!s_instance)
            {
                s_instance = FindObjectOfType<SteamManager>();
                if (s_instance)
                {
                    s_instance.m_bInitialized = SteamAPI.Init();
                }
            }
            return s_instance && s_instance.m_bInitialized;
        }
    }

    private void Update()
    {
        if (Initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }
}
