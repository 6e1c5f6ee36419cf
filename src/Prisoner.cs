using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player. Keeps the objects it stands on and can be killed by a weapon.
/// </summary>
public class Prisoner : MonoBehaviour
{
    [HideInInspector]
    public List<GameObject> StandOnObject = new List<GameObject>();
    [HideInInspector]
    public bool isDead;

    private void OnCollisionEnter2D(Collision2D coll)
    {
        StandOnObject.Add(coll.gameObject);
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        StandOnObject.Remove(coll.gameObject);
    }

    public void DieWithWeapon()
    {
        isDead = true;
    }
}
