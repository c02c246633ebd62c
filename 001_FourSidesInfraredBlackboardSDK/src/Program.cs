/*
 * Starts the SDK process. It parses the command line and, only when a WebSocket port is given,
 * opens a per-run log folder and prunes old logs in the background. It then starts a loopback
 * WebSocket server and runs the WPF application loop on the STA main thread. Without a port, Main
 * returns and the process ends. Sessions reach the UI through the dispatcher that this loop
 * serves.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using dotnetCampus.Cli;
using WebSocketSharp.Server;
using Walterlv.Logging;
using Walterlv.Logging.Markdown;
using Path = System.IO.Path;

namespace FourSidesInfraredBlackboardSDK;

class Program
{
    private static string LogFileDirBase = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "Velsatec",
        "FourSidesInfraredBlackboardSDK",
        "Log");

    public static ILogger Logger { get; private set; } = null!;

    private static WebSocketServer _server = null!;

    [STAThread]
    static void Main(string[] args)
    {
        StartOptions startOptions = CommandLine.Parse(args)
            .As<StartOptions>();

        if (startOptions.WebsocketPort != null)
        {
            // The folder name is the start time, a comma, then the process id. CleanOldLog depends
            // on this format and parses only the part before the comma.
            string dir = Path.Combine(LogFileDirBase, $"{DateTime.Now:yyyyMMdd_HHmmss},{Process.GetCurrentProcess().Id}");
            Directory.CreateDirectory(dir);
            Logger = new MarkdownLogger(new FileInfo(Path.Combine(dir, "Info.md")),
                new FileInfo(Path.Combine(dir, "Error.md")), "\n");
            CleanOldLog(); //尝试清除老log
            StartServer(startOptions.WebsocketPort.Value);
            Logger.Message($"Listen at {startOptions.WebsocketPort}", nameof(Main));
            Application app = new Application();
            app.DispatcherUnhandledException += App_DispatcherUnhandledException;
            app.MainWindow = new Window();
            app.Run();
        }
    }

    private static void App_DispatcherUnhandledException(object sender,
        System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        // Only logs; e.Handled is left unset.
        Logger.Error(e.Exception, null, nameof(App_DispatcherUnhandledException));
    }

    private static void CleanOldLog()
    {
        // Runs as a thread pool task so startup does not wait on disk work.
        Task.Run(() =>
        {
            var directories = Directory.EnumerateDirectories(LogFileDirBase);
            DateTime now = DateTime.Now;
            foreach (string directory in directories)
            {
                try
                {
                    DirectoryInfo info = new DirectoryInfo(directory);
                    // Names that do not parse in this exact format are kept. Each folder's failure
                    // is swallowed, so one folder that cannot be deleted does not stop the rest.
                    if (DateTime.TryParseExact(info.Name.Split(',')[0], "yyyyMMdd_HHmmss",
                        CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime time))
                    {
                        // Folders seven or more days older than now are deleted with their
                        // contents.
                        if (now - time >= TimeSpan.FromDays(7))
                        {
                            info.Delete(true);
                        }
                    }
                }
                catch
                {
                }
            }
        });
    }

    private static void StartServer(int port)
    {
        // Listens on loopback only; the library creates one SDKService instance per client
        // connection at path /.
        _server = new WebSocketServer(IPAddress.Loopback, port);
        _server.AddWebSocketService<SDKService>("/");
        _server.Start();
    }
}
