/*
 * Gives scripts one shared LevelManager and its serialized LevelInformation, which has no setter
 * here.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    private static LevelManager _instance;

    [SerializeField] private LevelInformation _levelInformation;

    public static LevelManager GetInstance()
    {
        // The implicit bool test is false for a destroyed object, so a destroyed cached manager
        // leads to a fresh search.
        if (!_instance)
        {
            _instance = FindObjectOfType<LevelManager>();
        }
        return _instance;
    }

    #region 属性更改器
    public LevelInformation Get_levelInformation()
    {
        return _levelInformation;
    }
    #endregion
}
