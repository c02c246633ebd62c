/*
 * Finds a display by its device name, opens the single full-screen blackboard window on it, and
 * passes that window's input notifications on to static subscribers. ShowBlackboardWindow walks
 * the monitors through Win32, matches each one's GetMonitorInfo device name, and creates the
 * window on the WPF dispatcher thread. The open window stays in a static field until it closes. On
 * close its handlers are detached, so the next call creates a fresh window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Cvte.Windows.Native;
using FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard;
using Point = System.Windows.Point;

namespace FourSidesInfraredBlackboardSDK;

static class BoardWindowManager
{
    #region SHOW

    /// <summary>
    /// Only one window exists at a time. It is read and written on the UI thread, inside
    /// Dispatcher.Invoke and in the Closed handler.
    /// </summary>
    private static BlackboardWindow? _window;

    /// <summary>
    /// Raised with a null sender for each notification from the current window; SDKService sessions
    /// subscribe to it.
    /// </summary>
    public static event EventHandler<InputNotifyDataEventArgs>? InputNotify;

    /// <summary>
    /// 回调
    /// </summary>
    /// <param name="hMonitor">显示器句柄</param>
    /// <param name="hdcMonitor">设备内容</param>
    /// <param name="lpRect">显示器区域</param>
    /// <param name="lpData">应用程序定义的数据</param>
    /// <returns></returns>
    private delegate bool MONITORENUMPROC([In] IntPtr Arg1, [In] IntPtr Arg2, [In] in RECT Arg3, [In] IntPtr Arg4);


    /// <summary>
    /// 枚举显示屏
    /// </summary>
    /// <param name="hdc">设备内容</param>
    /// <param name="lprcClip">想要枚举的显示区域</param>
    /// <param name="lpfnEnum">回调函数</param>
    /// <param name="dwData">传给回调函数的参数</param>
    /// <returns></returns>
    [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern bool EnumDisplayMonitors([In] IntPtr hdc, [In] IntPtr lprcClip,
        [In] MONITORENUMPROC lpfnEnum, [In] IntPtr dwData);

    /// <summary>
    /// Wide-character entry point, matching the Unicode device name in MONITORINFOEX.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetMonitorInfoW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true)]
    private static extern bool GetMonitorInfo([In] IntPtr hMonitor, [In, Out] ref MONITORINFOEX lpmi);

    public static int ShowBlackboardWindow(string monitorPath)
    {
        // Stays null unless some monitor's device name matches.
        RECT? rect = null;
        EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (IntPtr Arg1, IntPtr Arg2, in RECT Arg3, IntPtr Arg4) =>
        {
            MONITORINFOEX info = new MONITORINFOEX();
            // GetMonitorInfo needs cbSize filled in; this size selects the extended form that
            // carries szDevice.
            info.cbSize = (uint)Marshal.SizeOf<MONITORINFOEX>();
            if (GetMonitorInfo(Arg1, ref info))
            {
                // Case-insensitive, so the requested name need not match the letter case of the
                // reported one.
                if (string.Compare((string)info.szDevice, monitorPath, true) == 0)
                {
                    // Arg3 is the monitor rectangle in virtual-screen pixels. Returning false
                    // stops the enumeration at the first match.
                    rect = Arg3;
                    return false;
                }
            }

            return true;
        }, IntPtr.Zero);

        if (rect != null)
        {
            try
            {
                // Invoke blocks the calling thread until the UI thread has built and shown the
                // window, so an exception from the window constructor surfaces here and becomes
                // -1.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // If a window is already open, it is left as it is and the call still returns
                    // 0, even when another monitor was named.
                    if (_window == null)
                    {
                        // Values are device pixels: left 1920 and right 3840 give X 1920 and Width
                        // 1920. BlackboardWindow converts them to WPF units.
                        _window = new BlackboardWindow(new Rect
                        {
                            X = rect.Value.left,
                            Y = rect.Value.top,
                            Width = rect.Value.right - rect.Value.left,
                            Height = rect.Value.bottom - rect.Value.top
                        });
                        _window.InputNotify += Window_InputNotify;
                        _window.Closed += Window_Closed;
                        _window.Show();
                    }
                });
            }
            catch (Exception e)
            {
                Program.Logger.Error("ShowBlackboardWindow", e, nameof(ShowBlackboardWindow));
                return -1;
            }

            return 0;
        }

        return -2;
    }

    private static void Window_InputNotify(object? sender, InputNotifyDataEventArgs e)
    {
        InputNotify?.Invoke(null, e);
    }

    private static void Window_Closed(object? sender, EventArgs e)
    {
        // Detaching both handlers and clearing the field lets ShowBlackboardWindow open a new
        // window on its next call.
        _window!.Closed -= Window_Closed;
        _window.InputNotify -= Window_InputNotify;
        _window = null;
    }


    /// <summary>
    /// Sequential layout mirrors the Win32 RECT. MONITORINFOEX below embeds it twice and is passed
    /// by ref to GetMonitorInfoW, so field order and types must stay as they are.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    // 定义 Windows API 结构体
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MONITORINFOEX
    {
        public uint cbSize;
        public RECT rcMonitor;
        public RECT rcWork;
        public uint dwFlags;

        //CCHDEVICENAME = 32
        public ByValStringStructForSize32 szDevice;
    }

    #endregion
}
