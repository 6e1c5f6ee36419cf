using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's sounds: plays the clip that the level gives for an event type.
/// </summary>
public class AudioSystem : MonoBehaviour
{
    private static AudioSystem _instance;

    [SerializeField] private AudioSource _audioSource;

    // 音效配置: entry i of each list belongs together
    //------------------------------------------
    [SerializeField] private List<EventBase.EventType> _eventTypes;
    [SerializeField] private List<AudioClip> _clips;
    //------------------------------------------

    public static AudioSystem GetInstance()
    {
        if (!_instance)
        {
            _instance = FindObjectOfType<AudioSystem>();
        }
        return _instance;
    }

    public void Play(GameObject sender, EventBase.EventType type)
    {
        // A type with no clip passes silently.
        int index = _eventTypes.IndexOf(type);
        if (index >= 0)
        {
            _audioSource.PlayOneShot(_clips[index]);
        }
    }
}
