/*
 * Incoming request model; without JSON attributes, keys such as "traceId" bind through
 * Newtonsoft's case-insensitive name matching.
 */
using Newtonsoft.Json.Linq;

namespace FourSidesInfraredBlackboardSDK.Messages
{
    public class RequestMessage
    {
        public string? Type { get; set; }

        public string? TraceID { get; set; }

        public string? Cmd { get; set; }

        public JObject? Params { get; set; }
    }
}
