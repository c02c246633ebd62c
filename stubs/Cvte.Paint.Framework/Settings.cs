// Stand-in for the ink engine's settings (Cvte.Paint.Framework.Settings, Cvte.Paint.Settings), which
// no registry serves: each setting holds its value.
using System;
using System.Windows;
using System.Windows.Media;
using Cvte.Paint.Framework;
using Cvte.Windows.Input;

namespace Cvte.Paint.Framework.Settings
{
    public class InkBoardSettings
    {
        public static Color DefaultWhiteColor => Colors.White;

        public Color InkColor { get; set; } = Colors.Black;

        public double InkScale { get; set; } = 1;
    }
}

namespace Cvte.Paint.Settings
{
    public class EraserSettings
    {
        public static Size DefaultEraserSize => new Size(40, 60);
    }

    public class EraserGestureSettings
    {
        public Func<DeviceInputEventArgs, Mode?, Size?> GetEraserSizeAlgorithm { get; set; } =
            (_, _) => EraserSettings.DefaultEraserSize;
    }
}
