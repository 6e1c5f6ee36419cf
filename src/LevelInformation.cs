/*
 * Serializable data holding one private pass flag, which callers can only read through
 * Get_hasPass.
 */
using UnityEngine;

[System.Serializable]
public class LevelInformation
{
    // 是否已经通关
    [SerializeField] private bool _hasPass;

    #region 属性更改器
    public bool Get_hasPass()
    {
        return _hasPass;
    }
    #endregion
}
