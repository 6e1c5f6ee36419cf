/*
 * Watches keyboard input each frame for two fixed key sequences and, when one is completed,
 * rescales every Prisoner in the scene. It also manages ProCamera2D targets in a single or multi
 * follow mode, and an optional slow-motion death zoom. Update feeds the same key presses to two
 * independent counters: RecordBig/CheckBigCount and RecordLittle/CheckLittleCount each walk their
 * own digit string. AddCameraTarget records which targets to follow, and StartDeathEffect moves
 * the camera onto a dying target and places a zoom trigger. EndDeathEffect, advanced per call,
 * ramps Time.timeScale down and back up and then restores the recorded targets.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using System.Collections;

public class ProCamera2DEaster : MonoBehaviour
{

    /// <summary>
    /// Cached by GetInstance; it stays null until the first lookup finds a component in the scene.
    /// </summary>
    static ProCamera2DEaster instance;
    /// <summary>
    /// In SINGLE, one target is followed with zoom-to-fit off. In MULTI, several targets are
    /// collected with zoom-to-fit on. In NONE, AddCameraTarget ignores its argument.
    /// </summary>
    public enum followFunctionType
    {
        NONE,
        SINGLE,
        MULTI
    };
    private followFunctionType _followFunctionType = followFunctionType.NONE;
    private bool _needInitialSize = true;

    private bool _deathEffect = false;

    /// <summary>
    /// StartDeathEffect proceeds only when a roll in [0,1] is below this, so at 0.2 about one call
    /// in five goes ahead.
    /// </summary>
    private float _deathProbability = 0.2f;

    private float _deathEffectTime;

    private float _deathTargetSize;

    private float _deathZoomSmoothness;
    private float _deathResetSmoothness;
    private float _deathTimeScale;

    /// <summary>
    /// Number of consecutive correct presses so far in BigKeyQueue; when it equals the string's
    /// length, the sequence is complete.
    /// </summary>
    private int BigCount = 0;
    private int LittleCount = 0;

    private int _bigEasterTriggerCount = 0;

    /// <summary>
    /// Each digit names a key through the switch in RecordBig/RecordLittle: 1 Up, 2 Down, 3 Left, 4
    /// Right, 5 A, 6 B. The two strings share their first nine entries and differ at index 9, so
    /// the press that advances one of them resets the other.
    /// </summary>
    private string BigKeyQueue = "112233445656556612";
    private string LittleKeyQueue = "112233445566565612";

    private GameObject _proCamera2DTriggerZoomPrefab;
    private ProCamera2DZoomToFitTargets _proCamera2DZoomToFitTargets;
    private GameObject _proCamera2DTriggerZoom;
    private GameObject _followTarget;
    private ArrayList _followTargets;
    private bool _startDeathEffect = false;
    private float _deathEffectTimer;

    /// <summary>
    /// 获取单例
    /// </summary>
    /// <returns></returns>
    public static ProCamera2DEaster GetInstance()
    {
        // Unity's overloaded bool on Object also treats a destroyed instance as false, so a
        // destroyed cache is replaced by a fresh search; the method returns null if no instance
        // exists.
        if (!instance)
        {
            instance = FindObjectOfType<ProCamera2DEaster>();
        }
        return instance;
    }
    public bool Get_needInitialSize()
    {
        return _needInitialSize;
    }
    public followFunctionType GetFollowFunctionType()
    {
        return _followFunctionType;
    }
    private void Awake()
    {
        Init();
    }
    private void Init()
    {
        InitInstance();
        InitComponent();
        InitVariable();
    }
    private void InitInstance()
    {

    }
    private void InitComponent()
    {
        _proCamera2DZoomToFitTargets = FindObjectOfType<ProCamera2DZoomToFitTargets>();
    }
    private void InitVariable()
    {
        // FindObjectOfType may return null, hence the check; zoom-to-fit starts disabled and is
        // only switched on by a MULTI add.
        if (_proCamera2DZoomToFitTargets)
        {
            _proCamera2DZoomToFitTargets.enabled = false;
        }
        _followTargets = new ArrayList();
    }
    void Update()
    {
        // Each frame either completes a sequence or checks one key for it, never both, so a
        // completion runs on the frame after the last correct press.
        if (BigCount == BigKeyQueue.Length)
        {
            _bigEasterTriggerCount++;
            GetBigEaster();
        }
        else
        {
            RecordBig();
        }

        if (LittleCount == LittleKeyQueue.Length)
        {
            GetLittleEaster();
        }
        else
        {
            RecordLittle();
        }
    }

    private void CommonUpdate()
    {
        if (_startDeathEffect)
        {
            EndDeathEffect();
        }
    }

    /// <summary>
    /// 添加相机目标，目前允许单个或多个
    /// </summary>
    /// <param name="target"></param>
    public void AddCameraTarget(GameObject target)
    {
        switch (_followFunctionType)
        {
            case followFunctionType.NONE:
                break;
            case followFunctionType.SINGLE:
                // An object ProCamera2D already follows is skipped, so it is not added twice.
                if (ProCamera2D.Instance.GetCameraTarget(target.transform) != null)
                {
                    //已经在监控表中了
                    return;
                }
                // Uses influence 1 on both axes, no transition duration and no offset;
                // _followTarget remembers the object so EndDeathEffect can restore it.
                ProCamera2D.Instance.AddCameraTarget(target.transform, 1, 1, 0, Vector2.zero);
                _followTarget = target;
                if (_proCamera2DZoomToFitTargets)
                {
                    _proCamera2DZoomToFitTargets.enabled = false;
                }
                break;
            // In MULTI the target is only kept in _followTargets, which EndDeathEffect re-adds to
            // ProCamera2D, and zoom-to-fit frames the targets.
            case followFunctionType.MULTI:
                if (ProCamera2D.Instance.GetCameraTarget(target.transform) != null)
                {
                    //已经在监控表中了
                    return;
                }
                _followTargets.Add(target);
                if (_proCamera2DZoomToFitTargets)
                {
                    _proCamera2DZoomToFitTargets.enabled = true;
                }
                break;
        }

    }

    /// <summary>
    /// 记录输入密码
    /// </summary>
    private void RecordBig()
    {
        //BigKeyQueue
        switch (BigKeyQueue[BigCount])
        {
            // Only the key expected at position BigCount is tested. For example, at BigCount 0 the
            // string holds '1', so only UpArrow advances.
            case '1':
                CheckBigCount(Input.GetKeyDown(KeyCode.UpArrow));
                break;
            case '2':
                CheckBigCount(Input.GetKeyDown(KeyCode.DownArrow));
                break;
            case '3':
                CheckBigCount(Input.GetKeyDown(KeyCode.LeftArrow));
                break;
            case '4':
                CheckBigCount(Input.GetKeyDown(KeyCode.RightArrow));
                break;
            case '5':
                CheckBigCount(Input.GetKeyDown(KeyCode.A));
                break;
            case '6':
                CheckBigCount(Input.GetKeyDown(KeyCode.B));
                break;
        }
    }
    private void CheckBigCount(bool pressed)
    {
        // The expected key counts even if other keys go down in the same frame. Any other key-down
        // resets to 0, and that key is not taken as the start of a new attempt, so the sequence
        // must restart with its first key.
        if (pressed)
        {
            BigCount++;
        }
        else if (Input.anyKeyDown)
        {
            //重置密码
            BigCount = 0;
        }
    }
    private void GetBigEaster()
    {
        //得到大彩蛋，所有人变身
        Prisoner[] prisoners = FindObjectsOfType<Prisoner>();
        // Resetting lets Update resume recording next frame; otherwise the count would stay at the
        // length and the effect would repeat every frame.
        BigCount = 0;
        foreach (Prisoner prisoner in prisoners)
        {
            // Multiplies the current scale, so repeated completions compound: two completions make
            // a prisoner 9 times its size.
            prisoner.transform.localScale *= 3;
        }
    }
    /// <summary>
    /// 记录输入密码
    /// </summary>
    private void RecordLittle()
    {
        //LittleKeyQueue
        switch (LittleKeyQueue[LittleCount])
        {
            // Same digit-to-key mapping as RecordBig, checked against LittleKeyQueue at
            // LittleCount.
            case '1':
                CheckLittleCount(Input.GetKeyDown(KeyCode.UpArrow));
                break;
            case '2':
                CheckLittleCount(Input.GetKeyDown(KeyCode.DownArrow));
                break;
            case '3':
                CheckLittleCount(Input.GetKeyDown(KeyCode.LeftArrow));
                break;
            case '4':
                CheckLittleCount(Input.GetKeyDown(KeyCode.RightArrow));
                break;
            case '5':
                CheckLittleCount(Input.GetKeyDown(KeyCode.A));
                break;
            case '6':
                CheckLittleCount(Input.GetKeyDown(KeyCode.B));
                break;
        }
    }
    private void CheckLittleCount(bool pressed)
    {
        if (pressed)
        {
            LittleCount++;
        }
        else if (Input.anyKeyDown)
        {
            //重置密码
            LittleCount = 0;
        }
    }
    private void GetLittleEaster()
    {
        //得到小彩蛋，所有人变身
        Prisoner[] prisoners = FindObjectsOfType<Prisoner>();
        LittleCount = 0;
        foreach (Prisoner prisoner in prisoners)
        {
            // Divides the current scale, so one big and one little completion leave a factor of 3
            // / 1.7, about 1.76.
            prisoner.transform.localScale /= 1.7f;
        }
    }

    public void StartDeathEffect(GameObject target)
    {
        if (_deathEffect)
        {
            // Float Random.Range includes both ends. With _deathProbability at 0.2, rolls of 0.2
            // or more return, so about 20% of calls start the effect.
            float random = Random.Range(0f, 1f);
            if (random >= _deathProbability)
            {
                return;
            }
            // All current targets are dropped at once (zero duration) so the camera frames only
            // the dying target; EndDeathEffect later puts the recorded targets back.
            ProCamera2D.Instance.RemoveAllCameraTargets(0f);
            ProCamera2D.Instance.AddCameraTarget(target.transform);
            // The trigger is created once and afterwards reused by moving it, so its zoom settings
            // are only applied at creation.
            if (_proCamera2DTriggerZoom == null)
            {
                //在某个位置产生缩放触发器
                _proCamera2DTriggerZoom = Instantiate(_proCamera2DTriggerZoomPrefab, target.transform.position, Quaternion.identity);
                ProCamera2DTriggerZoom triggerZoom = _proCamera2DTriggerZoom.GetComponent<ProCamera2DTriggerZoom>();
                triggerZoom.TargetZoom = _deathTargetSize;
                triggerZoom.ZoomSmoothness = _deathZoomSmoothness;
                triggerZoom.ResetSizeSmoothness = _deathResetSmoothness;
            }
            else
            {
                _proCamera2DTriggerZoom.transform.position = target.transform.position;
            }

            // Restarting the timer means a new death during an effect begins the ramp from its
            // first half again, from whatever Time.timeScale holds then.
            _startDeathEffect = true;
            _deathEffectTimer = 0;



        }
    }
    private void EndDeathEffect()
    {
        // Time.deltaTime is scaled by Time.timeScale, so the timer advances more slowly while time
        // is slowed.
        _deathEffectTimer += Time.deltaTime;
        // For example, _deathEffectTime 2 and _deathTimeScale 0.5 give a rate of (1 - 0.5) * 2 / 2
        // = 0.5 per second. Over the first half the scale drops toward 0.5, and the second half
        // raises it back at the same rate.
        if (_deathEffectTimer < _deathEffectTime / 2)
        {
            //减速时间
            Time.timeScale -= (1 - _deathTimeScale) * 2 / _deathEffectTime * Time.deltaTime;
        }
        else if (_deathEffectTimer >= _deathEffectTime / 2 && _deathEffectTimer < _deathEffectTime)
        {
            //恢复时间
            Time.timeScale += (1 - _deathTimeScale) * 2 / _deathEffectTime * Time.deltaTime;
            // The parked position works as a done flag: once the trigger sits at (999, 999), this
            // block is skipped, so targets are restored once per effect.
            if (_proCamera2DTriggerZoom.transform.position != new Vector3(999, 999, _proCamera2DTriggerZoom.transform.position.z))
            {
                //移走触发器
                _proCamera2DTriggerZoom.transform.position = new Vector3(999, 999, _proCamera2DTriggerZoom.transform.position.z);
                // Drops the dying target before re-adding the recorded ones; in NONE mode no
                // target is re-added.
                ProCamera2D.Instance.RemoveAllCameraTargets(0f);
                switch (_followFunctionType)
                {
                    case followFunctionType.SINGLE:
                        ProCamera2D.Instance.AddCameraTarget(_followTarget.transform);
                        break;
                    case followFunctionType.MULTI:
                        for (int i = 0; i < _followTargets.Count; i++)
                        {
                            ProCamera2D.Instance.AddCameraTarget(((GameObject)_followTargets[i]).transform);
                        }
                        break;
                }
            }
        }
        else if (_deathEffectTimer >= _deathEffectTime)
        {
            //结束
            _startDeathEffect = false;
            _deathEffectTimer = 0;
            // Snapping to exactly 1 clears whatever offset the per-frame ramp steps left behind.
            Time.timeScale = 1;
        }
    }
}
