using UnityEngine;

/// <summary>
/// Moves its object by speed (units per second) every physics step.
/// </summary>
public class CommonMove : MonoBehaviour
{
    public Vector2 speed;

    private void FixedUpdate()
    {
        Vector2 pos = transform.position;
        pos += speed * Time.deltaTime;
        transform.position = pos;
    }
}
