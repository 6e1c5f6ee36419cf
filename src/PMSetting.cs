using UnityEngine;

/// <summary>
/// The physics material of a box, given to its body and its collider.
/// </summary>
[System.Serializable]
public class PMSetting
{
    [SerializeField] private PhysicsMaterial2D _physicsMaterial2D;

    public void Init(Rigidbody2D rigidbody2D, Collider2D collider2D)
    {
        if (!_physicsMaterial2D)
        {
            return;
        }
        // A static box has no body.
        if (rigidbody2D)
        {
            rigidbody2D.sharedMaterial = _physicsMaterial2D;
        }
        if (collider2D)
        {
            collider2D.sharedMaterial = _physicsMaterial2D;
        }
    }
}
