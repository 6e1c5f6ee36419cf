/*
 * An ice box that breaks in a chain. Every instance joins a static list during Awake. When one
 * starts to break, it marks nearby unbroken boxes in that list with isChecked. Each marked box
 * counts destroyDelayTimer up in its own physics step and breaks after _destroyDelay, marking its
 * own neighbours in turn. A row therefore breaks one box every _destroyDelay seconds, spreading
 * outward from the first box touched.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestroyIceBox : DestroyBox
{
    #region 基本功能区
    [HideInInspector]
    public bool isChecked;
    public float destroyDelayTimer;

    /// <summary>
    /// Static, so it outlives scene loads. Entries are added in InitVariable and only removed by
    /// ClearAutoDestroyIceBox.
    /// </summary>
    private static List<DestroyIceBox> allIceBoxes = new List<DestroyIceBox>();

    [Header("冰块属性")]
    // 被联锁销毁的时候 冰块破坏延迟时间
    //------------------------------------------
    [SerializeField]
    [Tooltip("冰块被其他冰块触发的延迟")]
    protected float _destroyDelay = 0.8f;
    //------------------------------------------

    // 冰块联锁配置
    //---------------------------------------
    [SerializeField] protected float _chainDestroyDistance = BOX_SIZE;       // 破坏距离
    [SerializeField] protected float _chainDestroyDistanceOffset = 0.2f;        // 偏移量
    [SerializeField]
    [Tooltip("冰块碎裂时播放音效类型（勾选：冰块 不勾选： 玻璃）")]
    protected bool _soundType = true;       // 音效类型
    //---------------------------------------

    //-----------------------------------------------
    // 碎裂事件
    //-----------------------------------------------
    public event EventBase.EventDelegate breakEvent;
    //-----------------------------------------------
    #endregion

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Init()
    {
        base.Init();
    }

    protected override void InitVariable()
    {
        base.InitVariable();
        allIceBoxes.Add(this);
    }

    protected override void InitEvent()
    {
        base.InitEvent();
        // Adds the audio handler to the event declared in this class, which hides DestroyBox's
        // event of the same name. Base InitEvent subscribed the narrator and audio to the other
        // event, and the override below does not fire that one.
        breakEvent += AudioSystem.GetInstance().Play;
    }

    protected override void FixedUpdate()
    {
        if (!_timeLog || _timeLog.IsLoad() == false)
        {
            base.FixedUpdate();
            HasCheckedFixUpdate();
        }
    }

    protected void HasCheckedFixUpdate()
    {
        if (isChecked)
        {
            destroyDelayTimer += Time.deltaTime;
            if (destroyDelayTimer >= _destroyDelay)
            {
                // Passing no collider makes CanDestroy skip the distance test. If the box has
                // already started, the call returns false and changes nothing.
                StartDestroy();
            }
        }
    }

    #region 事件功能
    protected override void TriggerBoxBreakEvent()
    {
        if (breakEvent != null)
        {
            if (_soundType)
            {
                // _soundType picks the ice sound when ticked and the bottle sound when not.
                breakEvent(gameObject, EventBase.EventType.BOX_BREAK_ICE);
            }
            else
            {
                breakEvent(gameObject, EventBase.EventType.BOX_BREAK_BOTTLE);
            }
        }
    }
    #endregion

    #region 连锁功能区
    /// <summary>
    /// 开始销毁其他冰块
    /// </summary>
    protected virtual void StartDestroyOtherIce()
    {
        // 链锁破坏方块组
        foreach (var iceBox in allIceBoxes)
        {
            Vector2 targetPos = iceBox.gameObject.transform.position;
            float x = Mathf.Abs(targetPos.x - transform.position.x);
            float y = Mathf.Abs(targetPos.y - transform.position.y);
            // && binds tighter than ||, so the self check only guards the first box shape; this box
            // has already started to break, so the second shape skips it too. The area is a cross of
            // two boxes: with 0.65 and 0.2 an offset of 0.65 by 0.45 or 0.45 by 0.65 qualifies, so
            // direct neighbours chain and diagonal ones do not.
            if (iceBox != this && x <= _chainDestroyDistance && y <= _chainDestroyDistance - _chainDestroyDistanceOffset ||
                 x <= _chainDestroyDistance - _chainDestroyDistanceOffset && y <= _chainDestroyDistance)
            {
                // Boxes that are already marked, breaking or broken are skipped, so a chain never
                // marks the same box twice and stops where no neighbour is in range.
                if (!iceBox.isChecked &&
                    !iceBox.isStartDestroy &&
                    !iceBox.isDestroyed)
                {
                    iceBox.isChecked = true;
                }
            }
        }
    }
    #endregion

    protected override bool StartDestroy(Collider2D collider = null)
    {
        if (false == base.StartDestroy(collider))
        {
            return false;
        }
        // Clearing the mark and timer here stops HasCheckedFixUpdate from calling StartDestroy
        // again on later steps.
        isChecked = false;
        destroyDelayTimer = 0;

        //------------------------------
        // 开始联锁功能
        StartDestroyOtherIce();
        //------------------------------

        return true;
    }

    /// <summary>
    /// Empties the shared list in one go; boxes are never removed one at a time, so entries for
    /// destroyed boxes stay until this is called.
    /// </summary>
    public static void ClearAutoDestroyIceBox()
    {
        allIceBoxes.Clear();
    }
}
