/*
 * Slides the car along x at a speed taken from how fast its hinge joint's angle changes between
 * physics steps.
 */
using UnityEngine;

public class Minecar : MonoBehaviour
{
    #region 组件配置
    [SerializeField] private HingeJoint2D _hingeJoint2D;
    #endregion

    #region 功能变量
    private float _preAngle;
    private float _speed;
    #endregion

    #region 基本变量
    [SerializeField] private float _angleCoefficient = 0.1f;
    #endregion

    private void Awake()
    {
        Init();
    }

    private void Init()
    {

    }

    private void FixedUpdate()
    {
        SpeedFixUpdate();
        MoveFixUpdate();
    }


    private void SpeedFixUpdate()
    {
        float curAngle = _hingeJoint2D.jointAngle;
        if (!curAngle.Equals(_preAngle))
        {
            // The absolute change keeps speed non-negative, so the car only moves toward +x. An
            // angle going from 30 to 32 degrees gives 2 × 0.1 = 0.2 units per second.
            float deltaAngle = Mathf.Abs(curAngle - _preAngle);
            _speed = deltaAngle * _angleCoefficient;
        }
        else _speed = 0f;
        // _preAngle starts at 0, so the first step counts the whole current angle as change.
        _preAngle = curAngle;
    }


    private void MoveFixUpdate()
    {
        Vector2 pos = transform.position;
        pos.x += _speed * Time.deltaTime;
        transform.position = pos;
    }
}
