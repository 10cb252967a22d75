/*
 * Guide data: grid points (x row, y column) for input and view, plus image and text paths.
 */
using System.Collections.Generic;

/// <summary>
/// 点(x行,y列)
/// </summary>
public class Point
{
    public int x;
    public int y;
}

/// <summary>
/// 关卡指引数据
/// </summary>
public class LevelGuideData
{
    public List<Point> inputPoints;
    public List<Point> ViewPoints;
    public Point pagePoint;
    public string imageUrl;
    public string textUrl;
}
