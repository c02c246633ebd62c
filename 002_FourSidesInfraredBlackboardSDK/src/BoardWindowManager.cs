/*
 * Hosts a single blackboard window and, once capture is started, copies its rendered pixels into a
 * named shared-memory block on each timer tick. ShowBlackboardWindow has to run first, because its
 * Loaded handler creates the render bitmap that DoCapture draws into. A frame is written only
 * while this process owns the named mutex the caller supplies. The mutex is taken without waiting,
 * so the buffer is not rewritten while another holder of that mutex has it. Touch notifications
 * from the window are re-raised through the static InputNotify event, and closing the window
 * clears the field so a later call can create a new one.
 */
using FourSidesInfraredBlackboardSDK.FourSidesInfraredBlackboard;
using System;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace FourSidesInfraredBlackboardSDK
{
    static class BoardWindowManager
    {
        #region WIN API WaitForSingleObject

        /// <summary>
        /// Full access for a mutex in the Win32 API: standard rights, SYNCHRONIZE and
        /// MUTEX_MODIFY_STATE. The handle must be able both to wait on the mutex and to release it.
        /// </summary>
        const uint DESIRED_ACCESS_MUTEX_ALL_ACCESS = (0x000F0000 | 0x00100000 | 0x0001);

        /// <summary>
        /// WaitForSingleObject returns this when the wait succeeded and the calling thread now owns
        /// the mutex; DoCapture treats any other result as "skip this frame".
        /// </summary>
        const uint WAIT_OBJECT_0 = 0x00000000;

        [DllImport("Kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        static extern IntPtr OpenMutexW(uint dwDesiredAccess, int bInheritHandle, string lpName);

        [DllImport("Kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.Winapi)]
        static extern int ReleaseMutex(IntPtr hEvent);

        [DllImport("Kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.Winapi)]
        static extern uint WaitForSingleObject(IntPtr hEvent, uint timeout);

        #endregion

        const string UpdateEventName = "Example.Classroom.FourSidesInfrared.UpdatedEvent";

        static BlackboardWindow? _window;
        static RenderTargetBitmap? _renderTargetBitmap;
        static DispatcherTimer? _captureTimer;
        static string? _smName;
        /// <summary>
        /// Handle from OpenMutexW; it stays IntPtr.Zero when opening failed, and then the wait in
        /// DoCapture does not succeed, so no frame is written.
        /// </summary>
        static IntPtr _dataSyncMutex;

        public static event EventHandler<InputNotifyDataEventArgs>? InputNotify; 

        #region LOG

        const int LogLimitCount = 100;
        /// <summary>
        /// Counts captured frames. With LogLimitCount at 100, a progress line is logged on the 1st,
        /// 101st, 201st capture and so on, since the modulo tests the value before the increment.
        /// </summary>
        static int _logcount;

        #endregion

        /// <summary>
        /// Returns 0 both when it creates the window now and when one already exists, and -1 only
        /// when creating or showing it threw. The window is placed at int.MaxValue on both axes
        /// with a fixed 1920×1080 size, and Loaded is wired before Show.
        /// </summary>
        public static int ShowBlackboardWindow()
        {
            try
            {
                if (_window is null)
                {
                    _window = new BlackboardWindow(new Rect(int.MaxValue, int.MaxValue, 1920, 1080));
                    _window.InputNotify += Window_InputNotify;
                    _window.Closed += Window_Closed;
                    _window.Loaded += Window_Loaded;
                    _window.Show();
                    return 0;
                }
            }
            catch (Exception e)
            {
                Program.Logger.Error("ShowBlackboardWindow", e, nameof(ShowBlackboardWindow));
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// The interval is 1000 / fps in integer milliseconds, minus 5: for fps 30 that is 33 - 5 =
        /// 28 ms. The timer starts even when the mutex failed to open; each tick then finds the
        /// wait unsuccessful and writes nothing.
        /// </summary>
        public static void StartCapture(string smName, string dataSyncMutexName, int fps)
        {
            _smName = smName;
            _dataSyncMutex = OpenMutexW(DESIRED_ACCESS_MUTEX_ALL_ACCESS, 0, dataSyncMutexName);
            if (_dataSyncMutex == IntPtr.Zero)
            {
                Program.Logger.Error("StartCapture, data sync mutex open failed", null, nameof(StartCapture));
            }
            else
            {
                Program.Logger.Message("StartCapture, data sync mutex opened", nameof(StartCapture));
            }            
            _captureTimer = new DispatcherTimer();
            _captureTimer.Interval = TimeSpan.FromMilliseconds(1000 / fps - 5);
            _captureTimer.Tick += DoCapture;
            _captureTimer.Start();
        }

        private static void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sized from the window's actual size in whole pixels at 96 DPI, 32 bits per pixel,
            // premultiplied BGRA. The shared-memory view has to hold width × height × 4 bytes, or
            // the write below throws and the frame is logged as an error.
            _renderTargetBitmap = new RenderTargetBitmap((int)_window!.ActualWidth, (int)_window.ActualHeight, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            Program.Logger.Message($"Window_Loaded, create RenderTargetBitmap, window ActualWidth is {(int)_window.ActualWidth}, ActualHeight is {(int)_window.ActualHeight}", nameof(Window_Loaded));
        }

        private static void DoCapture(object? sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(_smName))
            {
                return;
            }
            // A timeout of 0 polls instead of waiting, so the timer thread does not block; if the
            // mutex is held elsewhere, this tick is skipped and the next one retries.
            if (WaitForSingleObject(_dataSyncMutex, 0) != WAIT_OBJECT_0)
            {
                return;
            }
            if (!_window!.IsLoaded)
            {
                Program.Logger.Message("DoCapture, window not loaded, ingore", nameof(DoCapture));
                ReleaseMutex(_dataSyncMutex);
                return;
            }
            // Cleared first because Render draws over whatever the bitmap already holds.
            _renderTargetBitmap!.Clear();
            _renderTargetBitmap.Render(_window);
            try
            {
                using MemoryMappedFile sm = MemoryMappedFile.OpenExisting(_smName);
                using MemoryMappedViewAccessor viewAccessor = sm.CreateViewAccessor();
                // Bytes per row: for a 1920 × 1080 window at 32 bits per pixel, the stride is 1920
                // × 32 / 8 = 7680 and the frame is 7680 × 1080 = 8,294,400 bytes, written from
                // offset 0 of the view.
                int stride = _renderTargetBitmap.PixelWidth * _renderTargetBitmap.Format.BitsPerPixel / 8;
                int arrayLength = stride * _renderTargetBitmap.PixelHeight;
                byte[] pixels = new byte[arrayLength];
                _renderTargetBitmap.CopyPixels(Int32Rect.Empty, pixels, stride, 0);
                viewAccessor.WriteArray(0, pixels, 0, arrayLength);

                if ((_logcount++) % LogLimitCount == 0)
                {
                    Program.Logger.Message($"DoCapture, capture {LogLimitCount} frame finish", nameof(DoCapture));
                }
            }
            catch (Exception ex)
            {
                Program.Logger.Error(nameof(DoCapture), ex, nameof(DoCapture));
            }
            finally
            {
                // Gives back the ownership taken by the successful wait above.
                ReleaseMutex(_dataSyncMutex);
            }
        }

        private static void Window_InputNotify(object? sender, InputNotifyDataEventArgs e)
        {
            // Re-raised with a null sender because the manager is static; subscribers receive the
            // same args object the window raised.
            InputNotify?.Invoke(null, e);
        }

        private static void Window_Closed(object? sender, EventArgs e)
        {
            _window!.Closed -= Window_Closed;
            _window.InputNotify -= Window_InputNotify;
            // Clearing the field lets ShowBlackboardWindow build a fresh window on its next call.
            _window = null;
        }
    }
}
