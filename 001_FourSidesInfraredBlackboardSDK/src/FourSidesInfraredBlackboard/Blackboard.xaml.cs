/*
 * Hosts the ink board. It sets a dark background and white, half-scale ink, then attaches the
 * input source that the device adapter supplies. Paired Start and End calls force pen or eraser
 * mode and hold a lock, so any other Start call is ignored until the matching End.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Cvte.Paint.Framework;
using Cvte.Paint.Framework.Settings;
using Cvte.Paint.Inks;
using Cvte.Paint.Settings;
using Cvte.Windows.Media;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard;

/// <summary>
/// Blackboard.xaml 的交互逻辑
/// </summary>
public partial class Blackboard
{
    public Blackboard(IBlackboardDeviceAdapter deviceAdapter)
    {
        InitializeComponent();
        Board.Name = "FourSidesInfraredBlackboard";

        //初始化颜色
        var bg = (System.Windows.Media.Brush)BrushCreator.GetOrCreate("#173028");
        Board.Background = bg;
        Board.GetSettings<InkBoardSettings>().InkColor = InkBoardSettings.DefaultWhiteColor;
        Board.GetSettings<InkBoardSettings>().InkScale = 0.5;
        Board.CurrentSlide.Background = bg;

        // The adapter builds the input source and may return null. In that case the board receives
        // no device input.
        InputDataSource = deviceAdapter.InitBoardAndGetModeInputSource(this);
        if (InputDataSource != null)
        {
            Board.Controller.AddDataSource(InputDataSource);
        }
    }

    public IModeInputSourceWithNotify? InputDataSource { get; }

    /// <summary>
    /// Kept as single instances so the inequality check can tell the board already holds this mode
    /// and skip reassigning it.
    /// </summary>
    private SoftPenMode _penMode = new SoftPenMode();
    private EraserMode _eraserMode = new EraserMode();
    private bool _lockPenMode;
    private bool _lockEraserMode;

    public bool LockMode => _lockPenMode || _lockEraserMode;

    /// <summary>
    /// 确保笔触模式
    /// </summary>
    public void StartEnsurePenMode()
    {
        // Either lock blocks this call: after StartEnsureEraserMode, a pen start does nothing
        // until EndEnsureEraserMode.
        if (LockMode)
        {
            return;
        }

        _lockPenMode = true;

        if (Board.Mode != _penMode)
        {
            Board.Mode = _penMode;
        }
    }

    /// <summary>
    /// 高速切换回其他状态
    /// </summary>
    public void EndEnsurePenMode()
    {
        // Only releases the lock; the board stays in pen mode until something else changes it.
        _lockPenMode = false;
    }

    /// <summary>
    /// 确保橡皮擦模式
    /// </summary>
    public void StartEnsureEraserMode()
    {
        if (LockMode)
        {
            return;
        }

        _lockEraserMode = true;

        if (Board.Mode != _eraserMode)
        {
            Board.Mode = _eraserMode;
        }
    }

    /// <summary>
    /// 高速切换回其他状态
    /// </summary>
    public void EndEnsureEraserMode()
    {
        _lockEraserMode = false;
    }
}
