/*
 * Spawns the shattered version of a box and throws its pieces outward. CreateBoxPiece clones the
 * prefab at a point with a random quarter-turn rotation and pushes each direct child away from the
 * clone's centre. The clone's Awake runs during Instantiate, before that push. It passes
 * _destroyDelay to each child that has a SmallBoxPiece, so each piece times its own disappearance.
 */
using UnityEngine;

public class BoxPiece : MonoBehaviour
{
    #region 功能配置
    private float _destroyTimer;
    private bool _loadTime;
    #endregion

    #region 碎片属性
    [SerializeField]protected float _explosionMaxForce = 100;
    [SerializeField]private float _destroyDelay = 10f;
    #endregion

    public static void CreateBoxPiece(BoxPiece boxPiecePrefab, Vector2 pos)
    {
        BoxPiece boxPieceClone = Instantiate(boxPiecePrefab, pos, Quaternion.identity);

        // The int overload excludes the upper bound, so the result is 0 to 3, one case per
        // 90-degree turn.
        switch (Random.Range(0, 4))
        {
            case 0:
                boxPieceClone.transform.eulerAngles = new Vector3(0, 0, 0);
                break;
            case 1:
                boxPieceClone.transform.eulerAngles = new Vector3(0, 0, 90);
                break;
            case 2:
                boxPieceClone.transform.eulerAngles = new Vector3(0, 0, 180);
                break;
            case 3:
                boxPieceClone.transform.eulerAngles = new Vector3(0, 0, 270);
                break;
        }

        // 每个小方块都以不同的大小被抛向天空
        foreach (Transform child in boxPieceClone.transform)
        {
            // 设置一个随机重量 重量就是爆炸残骸飞溅的距离
            float force = Random.Range(0, boxPiecePrefab._explosionMaxForce);
            // A child sitting exactly on the centre gets a zero direction and no push. Every
            // direct child needs a Rigidbody2D for this call.
            Vector2 dir = child.transform.position - boxPieceClone.transform.position;
            dir = dir.normalized;
            child.GetComponent<Rigidbody2D>().AddForceAtPosition(dir * force, boxPieceClone.transform.position);
        }
    }

    #region 基本功能
    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        InitComponent();
    }

    private void InitComponent()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            SmallBoxPiece smallBoxPiece = transform.GetChild(i).GetComponent<SmallBoxPiece>();
            if (smallBoxPiece)
            {
                smallBoxPiece.Init(_destroyDelay);
            }
        }
    }
    #endregion
}
