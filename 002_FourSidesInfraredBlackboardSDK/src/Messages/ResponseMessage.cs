/*
 * Reply to a request: the type is fixed to "response", TraceID echoes the request's, and Result
 * starts as code 0 with an empty object, serialised as {}.
 */
using Newtonsoft.Json;

namespace FourSidesInfraredBlackboardSDK.Messages
{
    public class ResponseMessage
    {
        [JsonProperty("type")]
        public string Type { get; } = "response";

        [JsonProperty("traceId")]
        public string? TraceID { get; set; }

        [JsonProperty("result")]
        public ResponseResult Result { get; } = new ResponseResult();
    }

    public class ResponseResult
    {
        /// <summary>
        /// 0 on success; SDKService sets -1 when the subscription list is missing.
        /// </summary>
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("data")]
        public object Data { get; set; } = new object();
    }
}
