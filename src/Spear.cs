/*
 * Moves a spear body at a fixed velocity along one axis each physics step, pins corpses it strikes
 * with a slider and friction joint pair, and passes through walls by ignoring their colliders.
 * OnCollisionEnter2D records each hit: corpses go into index-aligned joint lists, walls into
 * index-aligned entry-point and collider lists. FixedUpdate then sets the velocity, slowing it
 * while the spear carries a corpse inside a wall. It also compares the SpearBack child's position
 * with each corpse and wall point, releasing a corpse or restoring a wall's collision once it
 * falls behind the tail along the travel direction. FixedUpdate does nothing while the inherited
 * _isLoad flag is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spear : TransformTimeLog
{
    public enum Direction
    {
        UP,
        DOWN,
        LEFT,
        RIGHT
    }
    [Header("墙面的Layer")]
    [SerializeField]
    private LayerMask _whatIsWall;
    /// <summary>
    /// Defaults to UP, the enum's first value, until Init(speed, direction) is called.
    /// </summary>
    private Direction _direction;
    private Rigidbody2D _rigidbody2D;
    /// <summary>
    /// Child named SpearBack; the fall-off and wall checks read its position every physics step.
    /// </summary>
    private Transform _spearBackTransform;
    private Collider2D _collider2D;
    [Header("减速系数")]
    [SerializeField]
    private float _decelerationCoe = 0.3f;
    [Header("摩擦力")]
    [SerializeField]
    private float _friction = 10f;
    private float _speed = 10f;
    /// <summary>
    /// These three lists are index-aligned: entry i of each belongs to the same corpse, and
    /// DeleteJoint removes index i from all of them.
    /// </summary>
    private List<SliderJoint2D> _sliderJoint2Ds = new List<SliderJoint2D>();
    private List<FrictionJoint2D> _frictionJoint2Ds = new List<FrictionJoint2D>();
    private List<Corpse> _corpseList = new List<Corpse>();
    /// <summary>
    /// Index-aligned with _wallColliderList: the contact point and collider of each wall the spear
    /// is passing through.
    /// </summary>
    private List<Vector2> _wallPosList = new List<Vector2>();
    private List<Collider2D> _wallColliderList = new List<Collider2D>();

    protected override void Awake()
    {
        base.Awake();
        Init();
    }
    /// <summary>
    /// Called by the spawner right after Instantiate, so it overrides the defaults after Awake has
    /// already run.
    /// </summary>
    public void Init(float speed, Direction direction)
    {
        _speed = speed;
        _direction = direction;
    }
    private void Init()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
        _spearBackTransform = transform.Find("SpearBack");
        _collider2D = GetComponent<Collider2D>();
        
    }
    private void FixedUpdate()
    {
        if (_isLoad)
        {
            return;
        }
        SpeedFixedUpdate();
        FallOffFixedUpdate();
        ThroughWallFixedUpdate();
    }
    private void SpeedFixedUpdate()
    {
        Vector2 direction = Vector2.right;
        switch (_direction)
        {
            case Direction.UP:
                direction = Vector2.up;
                break;
            case Direction.DOWN:
                direction = Vector2.down;
                break;
            case Direction.LEFT:
                direction = Vector2.left;
                break;
            case Direction.RIGHT:
                direction = Vector2.right;
                break;
        }
        // Slowing needs both a pinned corpse and a wall being crossed. For example, speed 10 with
        // coefficient 0.3 gives 3 units per second; friction is zeroed then, and set back to
        // _friction otherwise.
        if (_sliderJoint2Ds.Count != 0 && _wallPosList.Count !=0)
        {
            
            //有骨头，插进去了
            for (int i = 0; i < _frictionJoint2Ds.Count; i++)
            {
                _frictionJoint2Ds[i].maxForce = 0f;
            }
            _rigidbody2D.velocity = _speed * _decelerationCoe * direction;
        }
        else
        {
            //没骨头
            for (int i = 0; i < _frictionJoint2Ds.Count; i++)
            {
                _frictionJoint2Ds[i].maxForce = _friction;
            }
            _rigidbody2D.velocity = _speed * direction;
        }
    }
    private void FallOffFixedUpdate()
    {
        Vector2 myTailPos = _spearBackTransform.position;
        for (int i = 0; i < _corpseList.Count; i++)
        {
            Vector2 otherPos = _corpseList[i].transform.position;
            bool overFlag = false;
            switch (_direction)
            {
                case Direction.UP:
                    // A corpse counts as passed once it lies behind the tail along the travel
                    // direction; for example, moving RIGHT, its x is below the tail's x.
                    overFlag = otherPos.y < myTailPos.y;
                    break;
                case Direction.DOWN:
                    overFlag = otherPos.y > myTailPos.y;
                    break;
                case Direction.LEFT:
                    overFlag = otherPos.x > myTailPos.x;
                    break;
                case Direction.RIGHT:
                    overFlag = otherPos.x < myTailPos.x;
                    break;
            }
            if (overFlag)
            {
                DeleteJoint(i);
            }

        }

    }
    private void ThroughWallFixedUpdate()
    {
        Vector2 myTailPos = _spearBackTransform.position;
        for (int i = 0; i < _wallPosList.Count; i++)
        {
            Vector2 otherPos = _wallPosList[i];
            bool overFlag = false;
            switch (_direction)
            {
                case Direction.UP:
                    overFlag = otherPos.y < myTailPos.y;
                    break;
                case Direction.DOWN:
                    overFlag = otherPos.y > myTailPos.y;
                    break;
                case Direction.LEFT:
                    overFlag = otherPos.x > myTailPos.x;
                    break;
                case Direction.RIGHT:
                    overFlag = otherPos.x < myTailPos.x;
                    break;
            }
            if (overFlag)
            {
                ThroughOutWall(i);
            }

        }
    }
    private void OnCollisionEnter2D(Collision2D collision2D)
    {
        // True when the hit object's layer bit is set in the mask; a Corpse-tagged object on a
        // wall layer runs both branches.
        if (((1 << collision2D.gameObject.layer) & _whatIsWall) == 1 << collision2D.gameObject.layer)
        {
            ThroughIntoWall(collision2D);
        }
        if (collision2D.gameObject.CompareTag("Corpse"))
        {
            Corpse corpse = collision2D.gameObject.GetComponent<Corpse>();
            if (corpse!=null)
            {
                CollisionWithCorpse(corpse);
            }
        }
    }
    private void CollisionWithCorpse(Corpse corpse)
    {
        Rigidbody2D rigidbody2D = corpse.rigidbody2D;
        // One joint pair per corpse: a corpse already connected by a slider is ignored.
        for (int i = 0; i < _sliderJoint2Ds.Count; i++)
        {
            if (_sliderJoint2Ds[i].connectedBody == rigidbody2D)
            {
                //这个corpse是有骨头的
                return;
            }
        }
        _corpseList.Add(corpse);
        // Each corpse gets its own new joints on the spear, and InitJoint configures the last ones
        // added, so these adds must come first.
        _sliderJoint2Ds.Add(gameObject.AddComponent<SliderJoint2D>());
        _frictionJoint2Ds.Add(gameObject.AddComponent<FrictionJoint2D>());
        InitJoint(rigidbody2D);
    }
    private void InitJoint(Rigidbody2D rigidbody2D)
    {
        SliderJoint2D sliderJoint2D = _sliderJoint2Ds[_sliderJoint2Ds.Count - 1];
        FrictionJoint2D frictionJoint2D = _frictionJoint2Ds[_frictionJoint2Ds.Count - 1];

        sliderJoint2D.connectedBody = rigidbody2D;
        // The angle is fixed at 0 instead of being set automatically, while the connected anchor
        // is auto-configured from where the corpse was hit.
        sliderJoint2D.autoConfigureAngle = false;
        sliderJoint2D.autoConfigureConnectedAnchor = true;
        sliderJoint2D.angle = 0;

        frictionJoint2D.connectedBody = rigidbody2D;
        frictionJoint2D.maxForce = _friction;
    }
    private void DeleteJoint(int i)
    {
        _corpseList.RemoveAt(i);
        Destroy(_sliderJoint2Ds[i]);
        Destroy(_frictionJoint2Ds[i]);
        _sliderJoint2Ds.RemoveAt(i);
        _frictionJoint2Ds.RemoveAt(i);

    }
    private void ThroughIntoWall(Collision2D collision2D)
    {
        Debug.Log("ThroughIntoWall " + Time.frameCount);
        ContactPoint2D[] contacts = collision2D.contacts;
        // Assumes at least one contact and computes a running pairwise average. Two contacts give
        // their midpoint, but contacts at x = 0, 2, 4 give ((0 + 2) / 2 + 4) / 2 = 2.5.
        Vector2 averagePos = contacts[0].point;
        for (int i = 1; i < contacts.Length; i++)
        {
            Vector2 thisPoint = contacts[i].point;
            averagePos = new Vector2((thisPoint.x + averagePos.x) / 2, (thisPoint.y + averagePos.y) / 2);
        }
        _wallPosList.Add(averagePos);
        _wallColliderList.Add(collision2D.collider);
        // Turning off collision between the spear and this wall lets it keep moving through;
        // ThroughOutWall turns it back on.
        Physics2D.IgnoreCollision(_collider2D, collision2D.collider);
        
        

    }
    private void ThroughOutWall(int i)
    {
        Debug.Log("ThroughOutWall " + Time.frameCount);
        _wallPosList.RemoveAt(i);
        // Re-enables this wall, then re-ignores every wall still listed, so a collider recorded
        // twice stays ignored until its last entry is removed.
        Physics2D.IgnoreCollision(_collider2D, _wallColliderList[i],false);
        _wallColliderList.RemoveAt(i);
        for (int j = 0; j < _wallColliderList.Count; j++)
        {
            Physics2D.IgnoreCollision(_collider2D, _wallColliderList[j]);
        }

    }
}
