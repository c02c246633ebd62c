/*
 * Turns the device adapter's OnDown, OnMove and OnUp calls into the paint framework's stylus input
 * events, and after each one into a normalised InputNotify record for outside listeners. Every
 * call builds a single stylus point whose extra values are the contact width and height, laid out
 * by the StylusPointDescription that UpdateSize rebuilds. The source is its own hit-test provider,
 * pointing hits at the board's current slide, and that slide's size also scales the notify
 * coordinates.
 */
using Cvte.Paint.Framework;
using Cvte.Paint.Inks;
using Cvte.Windows.Input;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard
{
    public class BlackboardModeInputSource : IModeInputSourceWithNotify, IModeHitTestProvider
    {
        readonly Blackboard _blackboard;
        StylusPointDescription? _stylusPointDescription;

        /// <summary>
        /// Overwritten in the constructor by UpdateSize, which also builds the description these
        /// limits feed.
        /// </summary>
        int _maxWidth = 0x3034;
        int _maxHeight = 0x1BC4;

        public BlackboardModeInputSource(Blackboard blackboard, int maxWidth, int maxHeight)
        {
            _blackboard = blackboard;
            _stylusPointDescription = null;
            UpdateSize(maxWidth, maxHeight);
        }

        public void Attach(UIElement eventSource, Func<UIElement>? gvisetContainer = null)
        {
            
        }

        public void Detach()
        {
            
        }

        public void UpdateSize(int maxWidth, int maxHeight)
        {
            _maxWidth = maxWidth;
            _maxHeight = maxHeight;
            // Width and Height are declared from 0 to the given maximum, in centimetres at
            // resolution 100. The order X, Y, pressure, width, height fixes where each value sits
            // in a stylus point, and CreateModeInputEventArgs passes width then height as the two
            // extra values to match.
            _stylusPointDescription = new StylusPointDescription(new List<StylusPointPropertyInfo>
            {
                new StylusPointPropertyInfo(StylusPointProperties.X),
                new StylusPointPropertyInfo(StylusPointProperties.Y),
                new StylusPointPropertyInfo(StylusPointProperties.NormalPressure),
                new StylusPointPropertyInfo(StylusPointProperties.Width, 0, _maxWidth, StylusPointPropertyUnit.Centimeters, 100),
                new StylusPointPropertyInfo(StylusPointProperties.Height, 0, _maxHeight, StylusPointPropertyUnit.Centimeters, 100)
            });
        }

        ModeInputEventArgs CreateModeInputEventArgs(int id, double x, double y, int width, int height)
        {
            // Pressure is fixed at 0.5, and every point reports a stylus device with the left
            // button, whatever the hardware sent.
            ModeInputEventArgs e = ModeInputEventArgs.FromDeviceInput(new DeviceInputEventArgs(id, new Point(x, y), Cvte.Windows.Input.DeviceType.Stylus, Cvte.Windows.Input.DeviceButton.Left,
                new StylusPoint[] { new StylusPoint(x, y, 0.5f, _stylusPointDescription!, new int[] { width, height }) }));
            e.HitTestProvider = this;
            return e;
        }

        public void OnDown(int id, double x, double y, int w, int h)
        {
            // The framework event is raised before the notify, so ink handling sees the touch
            // first; OnMove and OnUp keep the same order.
            InputDown?.Invoke(this, CreateModeInputEventArgs(id, x, y, w, h));
            NotifyInput(id, x, y, w, h, "down");
        }

        public void OnMove(int id, double x, double y, int w, int h)
        {
            InputMove?.Invoke(this, CreateModeInputEventArgs(id, x, y, w, h));
            NotifyInput(id, x, y, w, h, "move");
        }

        public void OnUp(int id, double x, double y, int w, int h)
        {
            InputUp?.Invoke(this, CreateModeInputEventArgs(id, x, y, w, h));
            NotifyInput(id, x, y, w, h, "up");
        }

        public event ModeInputEventHandler? InputDown;

        public event ModeInputEventHandler? InputMove;

        public event ModeInputEventHandler? InputHover;

        public event ModeInputEventHandler? InputUp;

        public Slide? Slide => _blackboard.Board.CurrentSlide;

        public Element? Element => null;

        public event EventHandler<InputNotifyDataEventArgs>? InputNotify;

        void NotifyInput(int id, double x, double y, double w, double h, string @event)
        {
            // Coordinates become fractions of the slide. x 480 on a slide 1920 wide gives 0.25 and
            // Scope Left, while x 960 gives exactly 0.5, which is not below 0.5, so Scope Right.
            Point cp = new Point(x / Slide!.ActualWidth, y / Slide.ActualHeight);
            InputNotify?.Invoke(this, new InputNotifyDataEventArgs()
            {
                Data = new InputNotifyData()
                {
                    Event = @event,
                    ID = id.ToString(),
                    Action = IsEraser(w, h) ? "erase" : "write",
                    CoordinatePoint = new Point(x / Slide.ActualWidth, y / Slide.ActualHeight),
                    Scope = cp.X < 0.5 ? Scope.Left : Scope.Right
                }
            });
        }

        bool IsEraser(double w, double h)
        {
            // Erase needs both sides to be at least 500: a 600 × 500 contact erases, while 600 ×
            // 400 writes.
            return w >= 500 && h >= 500;
        }
    }
}
