/*
 * Turns device touch callbacks into board input and client notifications. Each OnDown, OnMove or
 * OnUp call builds a touch event whose single stylus point carries the contact size, then raises
 * the matching board input event. It then raises InputNotify with the point normalized to the
 * current slide, a left or right half, and a write or erase action chosen from the contact size.
 * The instance also serves as hit test provider for the events it creates.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Cvte.Paint.Framework;
using Cvte.Windows.Input;

namespace FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard;

public class BlackboardModeInputSource : IModeInputSourceWithNotify, IModeHitTestProvider
{
    private readonly Blackboard _blackboard;

    public BlackboardModeInputSource(Blackboard blackboard, int maxWidth, int maxHeight)
    {
        _blackboard = blackboard;
        // Placeholder only: UpdateSize builds the real description straight away, and the given
        // sizes replace the field defaults.
        _stylusPointDescription = null!;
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
        // Width and height run from 0 to max at a resolution of 100 per centimetre, so a max of
        // 12340 spans 123.4 cm.
        _stylusPointDescription = new StylusPointDescription(new List<StylusPointPropertyInfo>
        {
            new StylusPointPropertyInfo(StylusPointProperties.X),
            new StylusPointPropertyInfo(StylusPointProperties.Y),
            new StylusPointPropertyInfo(StylusPointProperties.NormalPressure),
            new StylusPointPropertyInfo(StylusPointProperties.Width, 0, _maxWidth,
                StylusPointPropertyUnit.Centimeters, 100),
            new StylusPointPropertyInfo(StylusPointProperties.Height, 0, _maxHeight,
                StylusPointPropertyUnit.Centimeters, 100),
        });
    }

    private int _maxWidth = 12340;
    private int _maxHeight = 7100;
    private StylusPointDescription _stylusPointDescription;

    private ModeInputEventArgs CreateModeInputEventArgs(int id, double x, double y, int width, int height)
    {
        // Pressure is fixed at 0.5, and every point is reported as a left-button touch. The w and
        // h values fill the Width and Height properties.
        var args = ModeInputEventArgs.FromDeviceInput(new DeviceInputEventArgs(id, new Point(x, y),
            DeviceType.Touch, DeviceButton.Left,
            new[] { new StylusPoint(x, y, 0.5f, _stylusPointDescription, new[] { width, height }) }));
        args.HitTestProvider = this;
        return args;
    }

    public void OnDown(int id, double x, double y, int w, int h)
    {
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

    public Slide Slide => _blackboard.Board.CurrentSlide;
    public Element Element => null;
    public event ModeInputEventHandler? InputDown;
    public event ModeInputEventHandler? InputMove;
    public event ModeInputEventHandler? InputHover;
    public event ModeInputEventHandler? InputUp;

    public event EventHandler<InputNotifyDataEventArgs>? InputNotify;

    private void NotifyInput(int id, double x, double y, double w, double h, string @event)
    {
        // Divides by the slide's actual size: x 300 on a 1000-wide slide gives 0.3, which falls in
        // Scope.Left; 0.5 or more gives Right.
        Point vector = new Point(x / Slide.ActualWidth,
            y / Slide.ActualHeight);

        var data = new InputNotifyData()
        {
            Event = @event,
            ID = id.ToString(),
            Action = IsEraser(w, h) ? "erase" : "write",
            CoordinatePoint = vector,
            Scope = vector.X < 0.5 ? Scope.Left : Scope.Right
        };

        InputNotify?.Invoke(this, new InputNotifyDataEventArgs()
        {
            Data = data
        });
    }

    /// <summary>
    /// Both sides must reach 500, so a 600 by 400 contact still counts as write.
    /// </summary>
    private bool IsEraser(double w, double h) => w >= 500 && h >= 500;
}
