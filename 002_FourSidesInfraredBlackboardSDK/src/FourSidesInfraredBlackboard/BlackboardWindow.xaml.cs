/*
 * Creates the fixed-size window that hosts the blackboard and picks a device adapter from the
 * detected device type. The adapter is initialised before the Blackboard is built, because the
 * Blackboard asks it for the input source in its constructor. Touch notifications from that source
 * are re-raised by this window with itself as the sender. When no adapter matches, the error is
 * logged and the window is left with no content.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard
{
    public partial class BlackboardWindow : Window
    {
        public const int TouchPointIDOffset = 0x100;

        private Blackboard? _board;

        // 事件
        public event EventHandler<InputNotifyDataEventArgs>? InputNotify;

        public BlackboardWindow(Rect initScreenRect)
        {
            InitializeComponent();
            Left = initScreenRect.X;
            Top = initScreenRect.Y;
                
            // Equal minimum, maximum and current sizes pin the window to the rectangle's
            // dimensions, so it cannot be resized away from them.
            MinWidth = initScreenRect.Width;
            MaxWidth = initScreenRect.Width;
            Width = initScreenRect.Width;
            MinHeight = initScreenRect.Height;
            MaxHeight = initScreenRect.Height;
            Height = initScreenRect.Height;

            IBlackboardDeviceAdapter? bbDev = null;
            var bbType = FourSidesInfraredBlackboardDeviceHelper.GetDeviceType();
            switch (bbType)
            {
                case BlackboardDeviceType.FourSidesInfraredV1:
                case BlackboardDeviceType.FourSidesInfraredV2:
                    bbDev = new FourSidesInfrared.FourSidesInfraredDeviceAdapter(bbType);
                    break;
                case BlackboardDeviceType.FlatFrogFourSidesInfraredV1:
                    bbDev = new FlatFrogFourSidesInfrared.FlatFrogFourSidesInfraredBlackboardDeviceAdapter();
                    break;
                case BlackboardDeviceType.PushAndPullBlackboard:
                    bbDev = new PushAndPullBlackboard.PushAndPullBlackboardDeviceAdapter();
                    break;
            }

            if (bbDev != null)
            {
                bbDev.InitDevice();
                _board = new Blackboard(bbDev);
                if(_board.InputDataSource != null)
                {
                    _board.InputDataSource.InputNotify += (_, e) =>
                    {
                        InputNotify?.Invoke(this, e);
                    };
                }
                Content = _board;
            }
            else
            {
                Program.Logger.Error("Not found device.", null, ".ctor");
            }
        }
    }
}
