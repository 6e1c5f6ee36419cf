/*
 * Kills the Prisoner found on the root of any Player-tagged collider that touches this trigger.
 */
using UnityEngine;

/// <summary>
/// 挂在 .SpearTop 身上
/// </summary>
public class SpearTop : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collider2D)
    {
        if (collider2D.gameObject.CompareTag("Player"))
        {
            Prisoner prisoner = collider2D.transform.root.GetComponent<Prisoner>();
            if (prisoner)
            {
                prisoner.DieWithWeapon();
            }
        }
    }

    /// <summary>
    /// Repeats every physics step while the overlap lasts, so DieWithWeapon can be called many
    /// times for the same prisoner.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collider2D)
    {
        if (collider2D.gameObject.CompareTag("Player"))
        {
            Prisoner prisoner = collider2D.transform.root.GetComponent<Prisoner>();
            if (prisoner)
            {
                prisoner.DieWithWeapon();
            }
        }
    }
}
