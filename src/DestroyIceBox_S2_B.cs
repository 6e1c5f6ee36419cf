/*
 * An ice box that also deactivates its assigned GroundChecker's GameObject when it breaks.
 */
using UnityEngine;

public class DestroyIceBox_S2_B : DestroyIceBox
{
    [Header("特殊配置")]
    [SerializeField]
    public GroundChecker groundChecker;

    protected override void DestroySelf()
    {
        base.DestroySelf();
        groundChecker.gameObject.SetActive(false);
    }
}
