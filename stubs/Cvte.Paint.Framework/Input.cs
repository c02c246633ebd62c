// Stand-in for the ink engine's input types (Cvte.Paint.Framework, Cvte.Windows.Input), which no
// registry serves: only the members that the programs use.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Cvte.Windows.Input;

namespace Cvte.Paint.Framework
{
    /// <summary>
    /// A source of board input. The stand-in engine reads nothing from it.
    /// </summary>
    public interface IModeInputSource
    {
    }

    public interface IModeHitTestProvider
    {
    }

    public delegate void ModeInputEventHandler(object sender, ModeInputEventArgs e);

    public class ModeInputEventArgs : EventArgs
    {
        public IModeHitTestProvider? HitTestProvider { get; set; }

        public static ModeInputEventArgs FromDeviceInput(DeviceInputEventArgs deviceInput)
        {
            // The stand-in engine reads nothing from the device input.
            return new ModeInputEventArgs();
        }
    }
}

namespace Cvte.Windows.Input
{
    public enum DeviceType
    {
        Touch,
        Stylus
    }

    public enum DeviceButton
    {
        Left
    }

    public class DeviceInputEventArgs : EventArgs
    {
        private readonly IReadOnlyList<StylusPoint> _stylusPoints;

        public DeviceInputEventArgs(int id, Point position, DeviceType deviceType, DeviceButton button,
            IReadOnlyList<StylusPoint> stylusPoints)
        {
            Id = id;
            _stylusPoints = stylusPoints;
        }

        public int Id { get; }

        public IReadOnlyList<StylusPoint> GetStylusPoints() => _stylusPoints;
    }
}
