/*
 * A breakable box. Contact or trigger overlap with an object tagged Player, Corpse, SnowBall or
 * Wood, closer than _triggerDistance, starts the break: the animator gets "StartDestroy" and
 * breakEvent fires. After that, each physics step shakes the sprite and advances destroyTimer
 * until it reaches _destroyTime. DestroyAnimationEnd then spawns pieces, removes the box from the
 * Prisoner's StandOnObject list, lets the rail fall and hides the box. isStartDestroy stops the
 * break from starting twice, and isDestroyed stops the ending from running twice.
 */
using UnityEngine;

public class DestroyBox : Box
{
    [Header("碎裂配置")]
    [Tooltip("碎裂所需时间")]
    [SerializeField] protected float _destroyTime = 3;
    [Tooltip("触发距离")]
    [SerializeField] protected float _triggerDistance = 10;

    [Header("震动配置")]
    [Tooltip("震动幅度")]
    [SerializeField] protected float _shakeRange = 0.02f;
    [Tooltip("震动间隔")]
    [SerializeField] protected float _shakeInterval = 0.04f;

    [Tooltip("碎裂之后的小块")]
    [SerializeField] protected BoxPiece _smallBlockPrefab;

    [Tooltip("栏杆")]
    [SerializeField] protected Rigidbody2D _rail;

    [Header("易碎方块组件配置")]
    public Animator animator;
    [HideInInspector]
    public bool isStartDestroy;
    [HideInInspector]
    public bool isDestroyed;
    protected float _shakeTimer;
    [HideInInspector]
    public float destroyTimer;

    /// <summary>
    /// Rest position of the sprite child, read in InitVariable; ShakeBox returns the sprite to it
    /// on alternate ticks.
    /// </summary>
    protected Vector3 _originSpritePosition = Vector3.zero;

    #region 事件
    public event EventBase.EventDelegate breakEvent;
    #endregion

    #region 属性更改器
    public float Get_destroyTime()
    {
        return _destroyTime;
    }
    #endregion


    #region 基本功能区
    protected override void Init()
    {
        base.Init();
        // InitVariable reads spriteRenderer, so spriteRenderer must be assigned before Awake runs.
        InitVariable();
        InitEvent();
    }

    protected override void InitComponent()
    {
        base.InitComponent();
    }

    protected virtual void InitVariable()
    {
        _originSpritePosition = spriteRenderer.transform.localPosition;
    }

    protected virtual void InitEvent()
    {
        // Both singletons must exist when this Awake runs. Each break then reaches the narrator
        // and the audio system with BOX_BREAK.
        breakEvent += NarratorSystem.GetInstance().OnNotify;
        breakEvent += AudioSystem.GetInstance().Play;
    }

    protected override void OnCollisionEnter2D(Collision2D coll)
    {
        base.OnCollisionEnter2D(coll);
        CheckDestroy(coll.collider);
    }

    protected override void OnCollisionStay2D(Collision2D coll)
    {
        base.OnCollisionStay2D(coll);
        CheckDestroy(coll.collider);
    }

    protected virtual void OnTriggerEnter2D(Collider2D coll)
    {
        CheckDestroy(coll);
    }

    protected virtual void OnTriggerStay2D(Collider2D coll)
    {
        CheckDestroy(coll);
    }
    #endregion

    #region 物理更新相关
    protected override void FixedUpdate()
    {
        // While the time log is loading, neither velocity recording nor the break countdown
        // advances, so a break in progress pauses.
        if(!_timeLog||_timeLog.IsLoad()==false)
        {
            base.FixedUpdate();
            DestroyFixUpdate();
        }
    }

    protected void DestroyFixUpdate()
    {
        if(isStartDestroy)
        {
            // Once the animator is in the "DestroyBox" state, the clip's length replaces the
            // Inspector value, so the countdown matches the animation.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("DestroyBox"))
            {
                _destroyTime = animator.GetCurrentAnimatorStateInfo(0).length;
            }
            if (isDestroyed == false)
            {
                ShakeBox();
                destroyTimer += Time.deltaTime;
                if (destroyTimer >= _destroyTime)
                {
                    // Clamping keeps destroyTimer at exactly _destroyTime. DestroySelf then sets
                    // isDestroyed, so this block does not run again.
                    destroyTimer = _destroyTime;
                    DestroyAnimationEnd();
                }
            }
        }
    }
    #endregion

    #region 事件函数区
    protected virtual void TriggerBoxBreakEvent()
    {
        if (breakEvent != null)
        {
            breakEvent(gameObject, EventBase.EventType.BOX_BREAK);
        }
    }
    #endregion

    #region 动画事件
    public virtual void DestroyAnimationEnd()
    {
        CreateBoxPieces();
        DeleteBoxFromPrisoner();
        RailFall();
        DestroySelf();
    }
    #endregion

    #region 碎裂功能区
    protected virtual bool StartDestroy(Collider2D collider = null)
    {
        if (CanDestroy(collider) == false)
        {
            return false;
        }
        isStartDestroy = true;
        // The box stays solid after this trigger until the countdown ends.
        animator.SetTrigger("StartDestroy");

        //---------------------------------
        // 触发事件
        TriggerBoxBreakEvent();
        //---------------------------------

        return true;
    }

    protected virtual void CheckDestroy(Collider2D coll)
    {
        // Once the break has started, further contacts are ignored, even though the Stay callbacks
        // keep calling in every step.
        if (isStartDestroy == false && (coll.gameObject.CompareTag("Player") 
            || coll.gameObject.CompareTag("Corpse")
            || coll.gameObject.CompareTag("SnowBall")
            || coll.gameObject.CompareTag("Wood")))
        {
            StartDestroy(coll);
        }
    }
    #endregion

    #region 震动功能区
    protected virtual void ShakeBox()
    {
        if (_timeLog && _timeLog.IsLoad())
        {
            return;
        }
        // Each time the timer reaches _shakeInterval, the sprite either jumps to a random offset
        // of up to _shakeRange per axis or, if already offset, snaps back. It flickers between the
        // two; with 0.04 it changes every 0.04 seconds of accumulated time.
        if (_shakeTimer >= _shakeInterval)
        {
            if (spriteRenderer.transform.localPosition != _originSpritePosition)
            {
                spriteRenderer.transform.localPosition = _originSpritePosition;
            }
            else
            {
                Vector3 shakeBox = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * _shakeRange;
                spriteRenderer.transform.localPosition += shakeBox;
            }
            _shakeTimer = 0;
        }
        else
        {
            _shakeTimer += Time.deltaTime;
        }
    }
    #endregion

    #region 碎裂类
    /// <summary>
    /// 自我销毁
    /// </summary>
    protected virtual void DestroySelf()
    {
        isDestroyed = true;
        // Only the sprite child is deactivated and the colliders switched off; this GameObject and
        // its scripts stay alive.
        spriteRenderer.gameObject.SetActive(false);
        collider2D.enabled = false;
        if (trigger2D)
        {
            trigger2D.enabled = false;
        }
        if(sfPolygon)
        {
            sfPolygon.enabled = false;
        }
    }

    /// <summary>
    /// 删除玩家身上存在的碎裂体
    /// </summary>
    protected void DeleteBoxFromPrisoner()
    {
        // The Prisoner is found once and cached. If the scene has none, this step is skipped.
        if (!_pri)
        {
            _pri = FindObjectOfType<Prisoner>();
            if (!_pri)
                return;
        }
        // Removes the last entry of this box, scanning from the end, and then stops.
        for (int i = _pri.StandOnObject.Count - 1; i >= 0; i--)
        {
            if (_pri.StandOnObject[i] == gameObject)
            {
                _pri.StandOnObject.RemoveAt(i);
                break;
            }
        }
    }

    #region 小块碎方块
    protected void CreateBoxPieces()
    {
        if (_smallBlockPrefab != null)
        {
            BoxPiece.CreateBoxPiece(_smallBlockPrefab, transform.position);
        }
    }

    protected void RailFall()
    {
        if (_rail != null)
        {
            // Switching the rail to Dynamic lets physics move it freely once its box is gone.
            _rail.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        }
    }
    #endregion

    protected virtual bool CanDestroy(Collider2D collider)
    {
        if (isStartDestroy)
        {
            return false;
        }
        // A null collider, as from callers that start the break without a contact, skips the
        // distance test.
        if (!collider)
        {
            return true;
        }
        float dis = Vector2.Distance(transform.position, collider.transform.position);
        // With the default of 10, a hit from 3 units away breaks the box; a hit from 10 or more
        // units away does not.
        if (dis >= _triggerDistance)
        {
            return false;
        }
        return true;
    }
    #endregion
}
