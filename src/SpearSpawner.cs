/*
 * Fires a Spear from its own position every _timeInterval seconds of physics time, and skips while
 * the inherited _isLoad flag is set. ShootFixedUpdate accumulates Time.deltaTime in timer, and
 * Shoot spawns, initializes, rotates and constrains the spear for its direction.
 */
using UnityEngine;

public class SpearSpawner : BaseTimeLog
{
    [SerializeField]
    private Spear _spearPrefab;
    [HideInInspector]
    public float timer = 0;
    [SerializeField]
    private Spear.Direction _direction = Spear.Direction.RIGHT;
    [SerializeField]
    private float _speed = 10f;
    [SerializeField]
    private float _timeInterval = 50;

    private void FixedUpdate()
    {
        if (_isLoad)
        {
            return;
        }
        ShootFixedUpdate();
    }
    private void ShootFixedUpdate()
    {
        // On the firing step, timer resets without adding deltaTime, so shots come every interval
        // plus one step: with a 0.02 s step and a 50 s interval, about every 50.02 s.
        if (timer >= _timeInterval)
        {
            Shoot();
            timer = 0;
        }
        else
        {
            timer += Time.deltaTime;
        }
    }
    private void Shoot()
    {
        Spear spear = Instantiate(_spearPrefab);
        spear.Init(_speed,_direction);
        spear.transform.position = transform.position;
        Rigidbody2D rigidbody2D = spear.GetComponent<Rigidbody2D>();
        Vector3 rota = Vector3.zero;
        // The rotation points the spear along its direction, and freezing the cross axis and
        // rotation keeps it on a straight line.
        switch (_direction)
        {
            case Spear.Direction.UP:
                rota.z = 90;
                rigidbody2D.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
                break;
            case Spear.Direction.DOWN:
                rota.z = -90;
                rigidbody2D.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
                break;
            case Spear.Direction.LEFT:
                rota.z = 180;
                rigidbody2D.constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
                break;
            case Spear.Direction.RIGHT:
                rota.z = 0;
                rigidbody2D.constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
                break;
        }
        spear.transform.eulerAngles = rota;
    }
}
