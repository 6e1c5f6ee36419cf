using UnityEngine;

/// <summary>
/// Base of the time logs: while a recorded state is being loaded, _isLoad is set and the object
/// leaves its state alone.
/// </summary>
public class BaseTimeLog : MonoBehaviour
{
    protected bool _isLoad;

    public bool IsLoad()
    {
        return _isLoad;
    }
}
