/*
 * Builds the full-screen window that holds the blackboard. It sizes itself to a monitor rectangle
 * given in device pixels and picks a device adapter for the detected board type. It then
 * initializes the device and hosts a Blackboard, forwarding its input notifications with this
 * window as sender. When no adapter matches, it logs an error and the window stays empty.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Cvte.Windows.Shell;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard;

/// <summary>
/// BlackboardWindow.xaml 的交互逻辑
/// </summary>
public partial class BlackboardWindow
{
    public BlackboardWindow(Rect initScreenRect)
    {
        InitializeComponent();

        // EnsureHandle creates the native window before it is shown, so its composition target can
        // turn device pixels into WPF units. At 150% scaling, a width of 1920 pixels becomes 1280.
        var source = HwndSource.FromHwnd(new WindowInteropHelper(this).EnsureHandle());
        var m = source.CompositionTarget.TransformFromDevice;
        var topLeft = m.Transform(initScreenRect.TopLeft);
        var bottomRight = m.Transform(initScreenRect.BottomRight);
        Left = topLeft.X;
        Top = topLeft.Y;
        Width = bottomRight.X - topLeft.X;
        Height = bottomRight.Y - topLeft.Y;
        FullScreenHelper.StartFullScreen(this);

        IBlackboardDeviceAdapter? adapter = null;

        BlackboardDeviceType deviceType = FourSidesInfraredBlackboardDeviceHelper.GetDeviceType();
        switch (deviceType)
        {
            case BlackboardDeviceType.FourSidesInfraredV1:
            case BlackboardDeviceType.FourSidesInfraredV2:
                adapter = new FourSidesInfrared.FourSidesInfraredDeviceAdapter(deviceType);
                break;
            case BlackboardDeviceType.FlatFrogFourSidesInfraredV1:
                adapter = new FlatFrogFourSidesInfrared.FlatFrogFourSidesInfraredBlackboardDeviceAdapter();
                break;
            case BlackboardDeviceType.PushAndPullBlackboard:
                adapter = new PushAndPullBlackboard.PushAndPullBlackboardDeviceAdapter();
                break;
        }

        if (adapter != null)
        {
            // InitDevice runs first because the Blackboard constructor asks the adapter for its
            // input source.
            adapter.InitDevice();
            _board = new Blackboard(adapter);
            if (_board.InputDataSource != null)
            {
                _board.InputDataSource.InputNotify += (_, e) => InputNotify?.Invoke(this, e);
            }

            Content = _board;
        }
        else
        {
            Program.Logger.Error($"Not found device.", null);
        }
    }

    public event EventHandler<InputNotifyDataEventArgs>? InputNotify;
    public const int TouchPointIDOffset = 256;
    Blackboard? _board;
}
