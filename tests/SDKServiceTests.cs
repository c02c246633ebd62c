extern alias SDK;
extern alias VideoProvider;

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Walterlv.Logging.Markdown;
using WebSocketSharp;
using Xunit;

namespace FourSidesInfraredBlackboardSDK.Tests;

/// <summary>
/// Each program's SDKService, served by the program's own StartServer, answering a websocket client.
/// </summary>
public class SDKServiceTests
{
    public static TheoryData<Type> Programs => new TheoryData<Type>
    {
        typeof(SDK::FourSidesInfraredBlackboardSDK.Program),
        typeof(VideoProvider::FourSidesInfraredBlackboardSDK.Program)
    };

    private static readonly ConcurrentDictionary<Type, int> Ports = new ConcurrentDictionary<Type, int>();

    [Theory]
    [MemberData(nameof(Programs))]
    public void SetSubscriptionAnswersCodeZeroWithTheRequestsTraceId(Type program)
    {
        JObject answer = FirstAnswer(program,
            "{\"type\":\"request\",\"traceId\":\"7\",\"cmd\":\"setSubscription\",\"params\":{\"subscription\":[\"down\",\"up\"]}}");

        Assert.Equal("7", (string?)answer["traceId"]);
        Assert.Equal("response", (string?)answer["type"]);
        Assert.Equal(0, (int)answer["result"]!["code"]!);
    }

    [Theory]
    [MemberData(nameof(Programs))]
    public void SetSubscriptionWithoutSubscriptionAnswersMinusOne(Type program)
    {
        JObject answer = FirstAnswer(program,
            "{\"type\":\"request\",\"traceId\":\"8\",\"cmd\":\"setSubscription\",\"params\":{}}");

        Assert.Equal("8", (string?)answer["traceId"]);
        Assert.Equal(-1, (int)answer["result"]!["code"]!);
    }

    [Theory]
    [MemberData(nameof(Programs))]
    public void MessageThatIsNoRequestIsNotAnsweredAndTheConnectionGoesOn(Type program)
    {
        JObject answer = FirstAnswer(program,
            "{\"type\":\"response\",\"traceId\":\"1\",\"cmd\":\"setSubscription\",\"params\":{\"subscription\":[]}}",
            "{\"type\":\"request\",\"traceId\":\"2\",\"cmd\":\"setSubscription\",\"params\":{\"subscription\":[]}}");

        Assert.Equal("2", (string?)answer["traceId"]);
    }

    /// <summary>
    /// Sends the messages in order on one connection and returns the first answer. websocket-sharp's
    /// server drops a connection whose first message comes while it is still opening that connection
    /// (it calls Delegate.BeginInvoke, which .NET does not support), so a dropped connection is tried
    /// again.
    /// </summary>
    private static JObject FirstAnswer(Type program, params string[] messages)
    {
        const string dropped = "";
        for (int attempt = 1; ; attempt++)
        {
            using var received = new BlockingCollection<string>();
            using var client = new WebSocket($"ws://{IPAddress.Loopback}:{Ports.GetOrAdd(program, Start)}/");
            client.OnMessage += (_, e) => received.Add(e.Data);
            client.OnClose += (_, _) => received.Add(dropped);
            client.Connect();
            try
            {
                foreach (string message in messages)
                {
                    client.Send(message);
                }
            }
            catch (InvalidOperationException) when (attempt < 3)
            {
                continue;
            }

            Assert.True(received.TryTake(out string? answer, TimeSpan.FromSeconds(10)));
            if (answer != dropped)
            {
                return JObject.Parse(answer!);
            }

            Assert.True(attempt < 3, "The server dropped the connection three times.");
        }
    }

    /// <summary>
    /// Sets the program's logger to a Markdown log in a temporary folder, as Main does, and starts
    /// its server on a free loopback port.
    /// </summary>
    private static int Start(Type program)
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        program.GetProperty("Logger")!.SetValue(null, new MarkdownLogger(
            new FileInfo(Path.Combine(dir, "Info.md")), new FileInfo(Path.Combine(dir, "Error.md")), "\n"));

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        program.GetMethod("StartServer", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, new object[] { port });
        return port;
    }
}
