/*
 * Draws a Bezier curve through the listed control points into a LineRenderer and rebuilds it every
 * frame. Init finds the renderer and sets its sorting layer and width once in Awake. Update then
 * samples _segmentNum points along the curve. It uses a closed-form formula for three or four
 * points and a general Bernstein sum for any other count.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bezier : MonoBehaviour
{
    // set LineRenderer
    //---------------------------------
    [Tooltip("划线的Line Renderer")]
    [SerializeField] private LineRenderer _lineRenderer;
    //---------------------------------

    #region set draw position
    //---------------------------------
    [Tooltip("四个节点")]
    [SerializeField] private List<Transform> _controlPoints = new List<Transform>();
    //---------------------------------
    #endregion

    // set draw segment
    //---------------------------------
    [Tooltip("绘制节点数")]
    [SerializeField] private int _segmentNum = 100;
    //---------------------------------


    // set draw width
    //---------------------------------
    [Tooltip("绘制宽度")]
    [SerializeField] private float _lineWidth = 0.05f;
    //---------------------------------

    // set sortLayer
    //---------------------------------
    [Tooltip("绘制层级")]
    [SerializeField] private string _sortLayer = "Characters";
    //---------------------------------

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        // Falls back to a LineRenderer on the same object when none is assigned in the Inspector.
        if(!_lineRenderer)
        {
            _lineRenderer = GetComponent<LineRenderer>();
        }
        _lineRenderer.sortingLayerName = _sortLayer;
        _lineRenderer.widthMultiplier = _lineWidth;
    }

    private void Update()
    {
        DrawCurve();
    }

    private void DrawCurve()
    {
        // Samples t from 0 to 1 inclusive, so the line ends on the last control point.
        for (int i = 0; i < _segmentNum; i++)
        {
            // With _segmentNum 100, i of 0 gives t 0 and i of 99 gives t 1.
            float t = (float)i / (_segmentNum - 1);
            Vector2 pos = new Vector2();
            // Positions are read from the transforms on every frame, so moving a control point
            // reshapes the line on the next Update.
            if (_controlPoints.Count == 3)
            {
                pos = CalculateBezierPoint(t, _controlPoints[0].position, _controlPoints[1].position, _controlPoints[2].position);
            }
            else if (_controlPoints.Count == 4)
            {
                pos = CalculateBezierPoint(t, _controlPoints[0].position, _controlPoints[1].position, _controlPoints[2].position, _controlPoints[3].position);
            }
            else
            {
                pos = CalculateBezierPoint(t, _controlPoints);
            }
            // The count grows by one before each SetPosition, so the index is always in range;
            // after the loop it equals _segmentNum.
            _lineRenderer.positionCount = i + 1;
            _lineRenderer.SetPosition(i, pos);
        }
    }

    private Vector2 CalculateBezierPoint(float t, Vector2 p0, Vector2 p1, Vector2 p2)
    {
        // At t 0.5 the weights are 0.25, 0.5 and 0.25, so the point is pulled halfway toward p1.
        return Mathf.Pow(1 - t, 2) * p0 + 2 * (1 - t) * t * p1 + Mathf.Pow(t, 2) * p2;
    }

    private Vector2 CalculateBezierPoint(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
    {
        return Mathf.Pow(1 - t, 3) * p0 + 3 * Mathf.Pow(1 - t, 2) * t * p1 + 3 * (1 - t) * Mathf.Pow(t, 2) * p2 + Mathf.Pow(t, 3) * p3;
    }

    private Vector2 CalculateBezierPoint(float t, List<Transform> pointList)
    {
        Vector2 p = new Vector2();
        // n is the curve degree; point i gets weight C(n,i)·(1−t)^(n−i)·t^i, and the weights add
        // up to 1.
        int n = pointList.Count - 1;
        for (int i = 0; i <= n; i++)
        {
            p += Combination(n, i) * (Vector2)pointList[i].position * Mathf.Pow(1 - t, n - i) * Mathf.Pow(t, i);
        }
        return p;
    }

    private int Combination(int m, int n)
    {
        int factorial_m = 1;
        int factorial_n = 1;
        int factorial_m_n = 1;
        for(int i = m;i>1;i--)
        {
            factorial_m *= i;
        }
        for (int i = n; i > 1; i--)
        {
            factorial_n *= i;
        }
        for (int i = m-n; i > 1; i--)
        {
            factorial_m_n *= i;
        }
        // Returns m!/(n!(m−n)!) in int arithmetic; Combination(3,1) is 6/(1·2) = 3, matching the
        // middle coefficients of the cubic formula.
        return factorial_m/(factorial_n*factorial_m_n);
    }
}
