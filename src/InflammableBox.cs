using uTools;
using UnityEngine;

/// <summary>
/// 可燃方块
/// </summary>
public class InflammableBox : DestroyIceBox
{
    protected override bool CanDestroy(Collider2D collider)
    {
        // Breaks only on a corpse in the FIRE_RUN state. Chained calls pass a null collider and
        // break like any chained box.
        if (!collider)
        {
            return base.CanDestroy(collider);
        }
        Corpse corpse = collider.GetComponent<Corpse>();
        if(corpse &&(corpse.Get_corpsesState()==Corpse.CorpseState.FIRE_RUN))
        {
            return base.CanDestroy(collider);
        }
        else
        {
            return false;
        }
    }
}
