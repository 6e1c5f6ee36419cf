/*
 * Spawns the _box prefab at this position after _delay seconds, then every _delta seconds, and
 * gives each copy _boxSpeed through its CommonMove component.
 */
using UnityEngine;

/// <summary>
/// 生成每秒移动物体
/// </summary>
public class MoveBoxSpawner : MonoBehaviour
{
    [SerializeField] private GameObject _box; // 物体预制体

    [SerializeField]
    [Tooltip("物体速度")]
    private Vector2 _boxSpeed; // 物体的速度

    [SerializeField]
    [Tooltip("延迟")]
    private float _delay; // 间隔时间

    [SerializeField]
    [Tooltip("生成间隔时间")]
    private float _delta = 2.0f; // 间隔时间


    void Start()
    {
        // InvokeRepeating finds Init by its name string, so renaming that method stops the
        // spawning.
        InvokeRepeating("Init", _delay, _delta);
    }

    void Init()
    {
        GameObject box = Instantiate(_box, transform.position, Quaternion.identity); // 生成物体
        box.GetComponent<CommonMove>().speed = _boxSpeed; // 初始化物体移动速度
    }
}
