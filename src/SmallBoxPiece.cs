/*
 * A lifetime timer for one shattered piece. After Init sets the delay, each physics step adds to
 * destroyTimer until it reaches that delay. The piece then hides its sprite and freezes as a
 * static body, while its GameObject stays in the scene.
 */
using UnityEngine;

public class SmallBoxPiece : MonoBehaviour
{
    #region 组件配置
    [Header("组件配置")]
    public Rigidbody2D rigidbody2D;
    public SpriteRenderer spriteRenderer;
    #endregion

    // TimeLog
    //------------------------------------------
    [SerializeField] private BoxPieceTimeLog _timeLog;
    //------------------------------------------

    private float _destroyDelay;
    [HideInInspector]
    public float destroyTimer;

    #region 属性更改器
    public float Get_destroyDelay()
    {
        return _destroyDelay;
    }
    #endregion

    public void Init(float destroyDelay)
    {
        _destroyDelay = destroyDelay;
    }

    private void FixedUpdate()
    {
        if (_timeLog && _timeLog.IsLoad())
        {
            return;
        }
        // A hidden piece stops counting, so DestroySelf runs only once while the sprite stays
        // hidden.
        if (!spriteRenderer.enabled)
        {
            return;
        }
        // With a delay of 10 and a 0.02-second step, the piece vanishes after about 500 steps, and
        // the timer is then reset to 0.
        if (destroyTimer >= _destroyDelay)
        {
            DestroySelf();
            destroyTimer = 0;
        }
        else
        {
            destroyTimer += Time.deltaTime;
        }
    }

    private void DestroySelf()
    {
        spriteRenderer.enabled = false;
        rigidbody2D.bodyType = RigidbodyType2D.Static;
    }
}
