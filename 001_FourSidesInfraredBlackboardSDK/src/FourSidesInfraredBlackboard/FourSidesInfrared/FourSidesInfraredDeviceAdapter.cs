using System;
using System.Collections.Generic;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard.FourSidesInfrared
{
    /// <summary>
    /// 四边红外黑板（V1、V2）的适配器：通过 <see cref="MCUConnector"/> 读取触摸。
    /// </summary>
    public class FourSidesInfraredDeviceAdapter : IBlackboardDeviceAdapter
    {
        /// <summary>
        /// MCUConnector divides the raw 16-bit contact size by 8, so this is the largest width or
        /// height that it reports.
        /// </summary>
        private const int MaxContactSize = ushort.MaxValue / 8;

        private readonly BlackboardDeviceType _deviceType;
        private readonly MCUConnector _connector = new MCUConnector();
        /// <summary>
        /// The IDs currently pressed, each with whether its down chose the eraser. Touched only on
        /// the dispatcher thread.
        /// </summary>
        private readonly Dictionary<int, bool> _downPoints = new Dictionary<int, bool>();
        private Blackboard? _blackboard;
        private BlackboardModeInputSource? _modeInputSource;

        public FourSidesInfraredDeviceAdapter(BlackboardDeviceType deviceType)
        {
            _deviceType = deviceType;
        }

        /// <inheritdoc />
        public event EventHandler<BlackboardButtonEventArgs>? ButtonPress;

        /// <inheritdoc />
        public void InitDevice()
        {
            _connector.Touch += Connector_Touch;
            _connector.Start(_deviceType == BlackboardDeviceType.FourSidesInfraredV2 ? MCUVersion.V2 : MCUVersion.V1);
        }

        /// <inheritdoc />
        public IModeInputSourceWithNotify? InitBoardAndGetModeInputSource(Blackboard blackboard)
        {
            _modeInputSource = new BlackboardModeInputSource(blackboard, MaxContactSize, MaxContactSize);
            _blackboard = blackboard;
            return _modeInputSource;
        }

        private void Connector_Touch(object? sender, TouchEventArgs e)
        {
            // Touches that arrive before the board exists are dropped.
            Blackboard? blackboard = _blackboard;
            if (blackboard == null)
            {
                return;
            }

            blackboard.Dispatcher.InvokeAsync(() =>
            {
                // X is 0..1 within the touched half of the slide, Y is 0..1 of its height.
                var slide = blackboard.Board.CurrentSlide;
                var x = (e.Region == TouchRegion.LeftBoard ? e.X : 1 + e.X) * slide.Width * 0.5;
                var y = e.Y * slide.Height;

                if (e.TouchStatus == TouchStatus.MOVE)
                {
                    // A MOVE with no down first sends a down.
                    if (!_downPoints.ContainsKey(e.ID))
                    {
                        OnDown(blackboard, e.ID, x, y, e.W, e.H);
                    }

                    _modeInputSource!.OnMove(e.ID, x, y, e.W, e.H);
                }
                else if (!_downPoints.ContainsKey(e.ID))
                {
                    // DOWN and UP share one value, so any other status toggles between down and up.
                    OnDown(blackboard, e.ID, x, y, e.W, e.H);
                }
                else
                {
                    OnUp(blackboard, e.ID, x, y, e.W, e.H);
                }
            });
        }

        private void OnDown(Blackboard blackboard, int id, double x, double y, int w, int h)
        {
            // The same rule as the input source's "erase" action: both sides at least 500.
            bool isEraser = w >= 500 && h >= 500;
            _downPoints[id] = isEraser;
            if (isEraser)
            {
                blackboard.StartEnsureEraserMode();
            }
            else
            {
                blackboard.StartEnsurePenMode();
            }

            _modeInputSource!.OnDown(id, x, y, w, h);
        }

        private void OnUp(Blackboard blackboard, int id, double x, double y, int w, int h)
        {
            _modeInputSource!.OnUp(id, x, y, w, h);
            if (_downPoints[id])
            {
                blackboard.EndEnsureEraserMode();
            }
            else
            {
                blackboard.EndEnsurePenMode();
            }

            _downPoints.Remove(id);
        }
    }
}
