namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard;

/// <summary>
/// 被触摸的事件
/// </summary>
public class TouchEventArgs
{
    /// <summary>
    /// This holds one touch from the device. X and Y are screen coordinates, W and H are the
    /// contact size, and ID ties one press, move and release sequence together.
    /// </summary>
    public TouchEventArgs(double x, double y, ushort w, ushort h, TouchRegion region, int id, TouchStatus touchStatus)
    {
        X = x;
        Y = y;
        W = w;
        H = h;
        Region = region;
        ID = id;
        TouchStatus = touchStatus;
    }

    /// <summary>
    /// 触摸的屏幕x坐标值
    /// </summary>
    public double X { get; }

    /// <summary>
    /// 触摸的屏幕y坐标值
    /// </summary>
    public double Y { get; }

    /// <summary>
    /// 触摸点的面积产生的宽度
    /// </summary>
    public ushort W { get; }

    /// <summary>
    /// 触摸点的面积产生的高度
    /// </summary>
    public ushort H { get; }

    /// <summary>
    /// 触摸点的唯一索引，适用于同一触摸点对一系列一对一事件的上下文判断，例如一次点击，或一次滑动
    /// </summary>
    public int ID { get; }

    public TouchStatus TouchStatus { get; }

    public TouchRegion Region { get; }
}
