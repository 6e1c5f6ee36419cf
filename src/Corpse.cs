/*
 * Holds a body reference and a corpse state, NORMAL unless the scene sets another, which callers
 * read through Get_corpsesState.
 */
using UnityEngine;

public class Corpse : MonoBehaviour
{
    public enum CorpseState
    {
        NORMAL,
        FIRE_RUN
    }

    [Header("组件配置")]
    public Rigidbody2D rigidbody2D;

    [SerializeField] private CorpseState _corpsesState = CorpseState.NORMAL;

    #region 属性更改器
    public CorpseState Get_corpsesState()
    {
        return _corpsesState;
    }
    #endregion
}
