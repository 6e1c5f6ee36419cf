using System.Collections;
using UnityEngine;

/// <summary>
/// Box broken by a call rather than by contact, _delay seconds after it; with no collider passed,
/// the distance check is skipped.
/// </summary>
public class AutoDestroyBox : DestroyBox
{
    // 自动播放动画延迟
    //------------------------------------------
    [Header("自动碎裂延迟")]
    [SerializeField] protected float _delay;
    //------------------------------------------

    #region 自制功能
    public void TriggerAutoDestroyBox()
    {
        StartCoroutine(DelayDestroy());
    }

    private IEnumerator DelayDestroy()
    {
        yield return new WaitForSeconds(_delay);
        StartDestroy();
    }
    #endregion
}
