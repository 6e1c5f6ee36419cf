/*
 * A variant that stays visible after breaking. DestroySelf swaps the sprite to shadowMaterial
 * instead of hiding it, and disables trigger2D and sfPolygon, which must both be assigned. Its
 * break plays JG_BREAK directly instead of firing breakEvent.
 */
using UnityEngine;

/// <summary>
/// S3阴影方块
/// </summary>
public class DestroyBox_S3 : DestroyBox
{
    [Header("材质配置")]
    [SerializeField]
    public Material shadowMaterial;
    [SerializeField]
    public Material noShadowMaterial;

    protected override void DestroySelf()
    {
        isDestroyed = true;
        spriteRenderer.material = shadowMaterial;
        collider2D.enabled = false;
        trigger2D.enabled = false;
        sfPolygon.enabled = false;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }


    protected override void TriggerBoxBreakEvent()
    {
        AudioSystem.GetInstance().Play(gameObject, EventBase.EventType.JG_BREAK);
    }
}
