/*
 * Outgoing event message whose type is fixed to "eventNotify". Each new instance takes the next
 * trace ID from a shared counter, "1" for the first, and the atomic increment gives concurrent
 * creations different IDs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace FourSidesInfraredBlackboardSDK.Messages
{
    public class EventNotifyMessage
    {
        [JsonProperty("type")]
        public string Type { get; } = "eventNotify";

        [JsonProperty("data")]
        public JObject? Data { get; set; }

        [JsonProperty("traceId")]
        public string TraceID { get; } = Interlocked.Increment(ref _traceID).ToString();

        static int _traceID = 0;
    }
}
