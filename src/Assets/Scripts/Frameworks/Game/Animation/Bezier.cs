/*
 * Evaluates a cubic Bezier curve from four control points. MoveType has a single member.
 */
using UnityEngine;

/// <summary>
/// 移动方式
/// </summary>
public enum MoveType
{
    Point2Point
}

/// <summary>
/// 三次贝塞尔曲线
/// </summary>
public class Bezier
{
    private Vector3 p0;
    private Vector3 p1;
    private Vector3 p2;
    private Vector3 p3;

    public Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        this.p0 = p0;
        this.p1 = p1;
        this.p2 = p2;
        this.p3 = p3;
    }

    /// <summary>
    /// 取t时刻(0~1)的点
    /// </summary>
    public Vector3 GetPointAtTime(float t)
    {
        float u = 1 - t;
        // t=0 gives p0, t=1 gives p3, and t=0.5 gives (p0+3p1+3p2+p3)/8.
        return p0 * (u * u * u) + p1 * (3 * u * u * t) + p2 * (3 * u * t * t) + p3 * (t * t * t);
    }
}
