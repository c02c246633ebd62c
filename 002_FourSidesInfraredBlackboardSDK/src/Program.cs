/*
 * Starts the process by setting up a per-day Markdown logger, pruning old log folders in the
 * background, reading command-line options and, if a port was given, opening a loopback WebSocket
 * server for SDK clients. It then creates the WPF application and shows the blackboard window.
 * When both a shared-memory name and a mutex name were given, it starts frame capture before
 * entering the dispatcher loop. Logger is assigned first because the window and capture code write
 * to it.
 */
using dotnetCampus.Cli;
using FourSidesInfraredBlackboardSDK;
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Walterlv.Logging;

namespace FourSidesInfraredBlackboardSDK
{
    class Program
    {
        static WebSocketSharp.Server.WebSocketServer? _server;

        public static ILogger Logger { get; private set; } = null!;

        /// <summary>
        /// Per-user application-data folder; each run logs into a subfolder named after the current
        /// day, which CleanOldLog later parses.
        /// </summary>
        static string LogFileDirBase =  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Velsatec", "FourSidesInfraredBlackboardVideoProvider", "Log");

        [STAThread]
        static void Main(string[] args)
        {
            string dir = Path.Combine(LogFileDirBase, $"{DateTime.Now:yyyyMMdd}");
            Directory.CreateDirectory(dir);
            Logger = new Walterlv.Logging.Markdown.MarkdownLogger(
                new FileInfo(Path.Combine(dir, "Info.md")),
                new FileInfo(Path.Combine(dir, "Error.md")),
                separatorString: "\n");

            CleanOldLog();

            StartOptions options = CommandLine.Parse(args).As<StartOptions>();
            if (options.WebsocketPort.HasValue)
            {
                StartServer(options.WebsocketPort.Value);
                Logger.Message($"Listen at {options.WebsocketPort}", nameof(Main));
            }

            Application app = new Application();
            app.DispatcherUnhandledException += App_DispatcherUnhandledException;
            app.MainWindow = new Window() { };

            BoardWindowManager.ShowBlackboardWindow();
            Logger.Message($"share memory name is {options.ShareMemoryName}, data sync mutex name is {options.DataSyncMutexName}, " +
                $"fps is {options.Fps}", nameof(Main));
            if (!string.IsNullOrEmpty(options.ShareMemoryName) && !string.IsNullOrEmpty(options.DataSyncMutexName))
            {
                BoardWindowManager.StartCapture(options.ShareMemoryName!, options.DataSyncMutexName!, options.Fps.GetValueOrDefault());
            }

            // Blocks until the application shuts down; the capture timer and window events run on
            // this thread.
            app.Run();
        }

        private static void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)

        {
            // Handled is left false, so after logging, WPF still treats the exception as
            // unhandled.
            Logger.Error(e.Exception);
        }

        /// <summary>
        /// 清理7天前日志
        /// </summary>
        private static void CleanOldLog()
        {
            Task.Run(() =>
            {
                var dirs = Directory.EnumerateDirectories(LogFileDirBase);
                var currTime = DateTime.Now;
                foreach (var dir in dirs)
                {
                    try
                    {
                        var info = new DirectoryInfo(dir);
                        // Only the part before any comma is parsed, as yyyyMMdd or
                        // yyyyMMdd_HHmmss, and a folder whose name fits neither is kept. A
                        // day-only name parses to midnight, so the folder from exactly seven days
                        // ago is deleted at any time today.
                        if (DateTime.TryParseExact(info.Name.Split(',')[0], new[] { "yyyyMMdd", "yyyyMMdd_HHmmss" }, CultureInfo.CurrentCulture, DateTimeStyles.None, out var time))
                        {
                            if (currTime - time >= TimeSpan.FromDays(7))
                            {
                                // Deletes recursively; a failure on one folder is swallowed and
                                // the loop moves on.
                                info.Delete(true);
                            }
                        }
                    }
                    catch { }
                }

            });
        }

        static void StartServer(int port)
        {
            // Bound to loopback, so only local clients can connect; WebSocketSharp gives each
            // connection its own SDKService at path "/".
            _server = new WebSocketSharp.Server.WebSocketServer(IPAddress.Loopback, port);
            _server.AddWebSocketService<SDKService>("/");
            _server.Start();
        }
    }
}
