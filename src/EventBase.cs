using UnityEngine;

/// <summary>
/// The event delegate and the event types that the game's systems pass around.
/// </summary>
public class EventBase
{
    public delegate void EventDelegate(GameObject sender, EventType type);

    public enum EventType
    {
        BOX_BREAK,
        BOX_BREAK_ICE,
        BOX_BREAK_BOTTLE,
        JG_BREAK,
        STEAM_STAT_LOADED
    }
}
