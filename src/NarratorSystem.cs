using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's narrator: says the line that the level gives for an event type.
/// </summary>
public class NarratorSystem : MonoBehaviour
{
    private static NarratorSystem _instance;

    // 旁白配置: entry i of each list belongs together
    //------------------------------------------
    [SerializeField] private List<EventBase.EventType> _eventTypes;
    [SerializeField] private List<string> _lines;
    //------------------------------------------

    public static NarratorSystem GetInstance()
    {
        if (!_instance)
        {
            _instance = FindObjectOfType<NarratorSystem>();
        }
        return _instance;
    }

    public void OnNotify(GameObject sender, EventBase.EventType type)
    {
        // A type with no line passes silently.
        int index = _eventTypes.IndexOf(type);
        if (index >= 0)
        {
            Debug.Log(_lines[index]);
        }
    }
}
