/*
 * Reply to a request that echoes its trace id. Result starts with code 0 and an empty data object
 * serialized as {}, and handlers set Result.Code to report failure.
 */
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace FourSidesInfraredBlackboardSDK.Messages;

public class ResponseMessage
{
    [JsonProperty("traceId")]
    public string? TraceID { get; set; }

    [JsonProperty("type")]
    public string Type { get; } = "response";

    [JsonProperty("result")]
    public ResponseResult Result { get; } = new ResponseResult();
}

public class ResponseResult
{
    [JsonProperty("code")]
    public int Code { get; set; }

    [JsonProperty("data")]
    public object Data { get; set; } = new object();
}
