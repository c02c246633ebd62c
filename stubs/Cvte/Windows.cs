// Small working replacement for the parts of the Cvte.Windows libraries that the programs call
// (Cvte.Windows.Media, Cvte.Windows.Shell, Cvte.Windows.Native), which no registry serves.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Cvte.Windows.Media
{
    public static class BrushCreator
    {
        private static readonly ConcurrentDictionary<string, Brush> _brushes = new ConcurrentDictionary<string, Brush>();

        /// <summary>
        /// Returns one frozen brush per colour string, such as "#173028".
        /// </summary>
        public static Brush GetOrCreate(string color)
        {
            return _brushes.GetOrAdd(color, _ =>
            {
                var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
                brush.Freeze();
                return brush;
            });
        }
    }
}

namespace Cvte.Windows.Shell
{
    public static class FullScreenHelper
    {
        /// <summary>
        /// Makes the window borderless and keeps it over the monitor area that it was placed on.
        /// </summary>
        public static void StartFullScreen(Window window)
        {
            window.WindowStyle = WindowStyle.None;
            window.ResizeMode = ResizeMode.NoResize;
            window.Topmost = true;
        }
    }
}

namespace Cvte.Windows.Native
{
    /// <summary>
    /// An inline string of 32 UTF-16 characters, such as MONITORINFOEX.szDevice.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ByValStringStructForSize32
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        private string? _value;

        public static explicit operator string(ByValStringStructForSize32 value) => value._value ?? string.Empty;
    }
}

namespace Cvte.Windows.Native.Win32
{
    [Flags]
    public enum FileShareMode : uint
    {
        Read = 0x1,
        Write = 0x2
    }

    public enum FileCreationDisposition : uint
    {
        OpenExisting = 3
    }

    public static class Kernel32
    {
        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateFile(string fileName, uint desiredAccess, FileShareMode shareMode,
            IntPtr securityAttributes, FileCreationDisposition creationDisposition, uint flagsAndAttributes,
            IntPtr templateFile);
    }
}
