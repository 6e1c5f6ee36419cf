/*
 * Base for the boxes. On Awake it sorts this object's colliders into one trigger and one solid
 * collider, then hands the rigidbody and the solid collider to _pMSetting. On each physics step it
 * stores the rigidbody's velocity, unless the time log reports loading. Subclasses override the
 * empty collision methods and extend Init and InitComponent.
 */
using UnityEngine;

public class Box : MonoBehaviour
{
    protected const float BOX_SIZE = 0.65f;
    protected const float NEW_COLLIDER_SIZE = 0.64f;

    #region Source
    [HideInInspector]
    public Collider2D collider2D;
    [HideInInspector]
    public Collider2D trigger2D;

    [Header("组件配置")]
    [SerializeField]
    public SpriteRenderer spriteRenderer;

    [SerializeField]
    public Rigidbody2D rigidbody2D;
    public SFPolygon sfPolygon;
    #endregion

    // PMSetting
    //-------------------------------
    [SerializeField] protected PMSetting _pMSetting;
    //-------------------------------

    // TimeLog
    //------------------------------------------
    [SerializeField] protected BoxTimeLog _timeLog;
    //------------------------------------------

    #region Private
    protected Vector2 _preVelocity;
    protected Prisoner _pri;
    #endregion

    #region 属性更改器
    public Vector2 Get_preVelocity()
    {
        return _preVelocity;
    }
    #endregion

    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
        InitComponent();
    }

    protected virtual void InitComponent()
    {
        // Only colliders on this GameObject are scanned; if there are several of one kind, the
        // last one found wins.
        Collider2D[] colliders = GetComponents<Collider2D>();
        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].isTrigger)
            {
                trigger2D = colliders[i];
            }
            else
            {
                collider2D = colliders[i];
            }
        }

        // _pMSetting must be assigned in the Inspector. collider2D is null here if the object has
        // no non-trigger collider.
        _pMSetting.Init(rigidbody2D, collider2D);
    }

    protected virtual void FixedUpdate()
    {
        // While _timeLog is loading, the velocity is left as it was, so Get_preVelocity returns
        // the last value recorded before the load.
        if(!_timeLog||_timeLog.IsLoad()==false)
        {
            RecordVelocity();
        }
    }

    protected virtual void OnCollisionEnter2D(Collision2D coll) { }
    protected virtual void OnCollisionStay2D(Collision2D coll) { }
    protected virtual void OnCollisionExit2D(Collision2D col) { }

    #region 世界功能

    protected void RecordVelocity()
    {
        // Looks the component up instead of using the rigidbody2D field, so nothing is recorded on
        // an object that has no Rigidbody2D.
        if (GetComponent<Rigidbody2D>())
        {
            _preVelocity = GetComponent<Rigidbody2D>().velocity;
        }
    }
    #endregion
}
