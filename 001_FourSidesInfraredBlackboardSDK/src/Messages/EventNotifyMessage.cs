/*
 * Shapes outgoing event notifications and incoming client requests. Each notification takes a new
 * trace id from a process-wide counter incremented atomically. Requests carry no JSON attributes
 * and bind by case-insensitive name.
 */
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Formatting = Newtonsoft.Json.Formatting;

namespace FourSidesInfraredBlackboardSDK.Messages;

public class EventNotifyMessage
{
    [JsonProperty("type")]
    public string Type { get; } = "eventNotify";

    [JsonProperty("traceId")]
    public string TraceID { get; } = Interlocked.Increment(ref _traceID).ToString();

    [JsonProperty("data")]
    public JObject? Data { get; set; }

    private static int _traceID;
}

public class RequestMessage
{
    public string? Type { get; set; }
    public string? TraceID { get; set; }
    public string? Cmd { get; set; }
    public JObject? Params { get; set; }
}
