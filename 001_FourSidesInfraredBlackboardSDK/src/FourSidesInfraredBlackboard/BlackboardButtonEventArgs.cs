/*
 * Event data for a press on one of the board's buttons: which button, and whether it was an
 * extended press. Both values are fixed at construction.
 */
using System;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard;

/// <summary>
/// 点击四个侧面事件
/// </summary>
public class BlackboardButtonEventArgs:EventArgs
{
    public BlackboardButtonEventArgs(BlackboardButtons button, bool isExtendedPress)
    {
        Button = button;
        IsExtendedPress = isExtendedPress;
    }

    /// <summary>
    /// 指示笔迹功能
    /// </summary>
    public BlackboardButtons Button { get; }
    /// <summary>
    /// 指示功能延伸
    /// </summary>
    public bool IsExtendedPress { get; }
}
