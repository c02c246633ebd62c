/*
 * Describes one touch notification in the JSON shape sent to clients: lowercase keys, the point as
 * a two-element x, y array through PointConverter, and Scope as camel-case text.
 * BlackboardModeInputSource fills it in, and SDKService serializes it with JObject.FromObject,
 * which honours these attributes.
 */
using System;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Point = System.Windows.Point;

namespace FourSidesInfraredBlackboardSDK;

public class InputNotifyData
{
    [JsonProperty("event")]
    public string? Event { get; set; }

    [JsonProperty("id")]
    public string? ID { get; set; }

    [JsonProperty("action")]
    public string? Action { get; set; }

    /// <summary>
    /// 重新定义了坐标系开始原点
    /// </summary>
    [JsonProperty("coordinatePoint")]
    [JsonConverter(typeof(PointConverter))]
    public Point CoordinatePoint { get; set; }

    /// <summary>
    /// 黑板区域
    /// </summary>
    [JsonProperty("scope")]
    [JsonConverter(typeof(StringEnumConverter), true)]
    public Scope Scope { get; set; }
}

public class PointConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(Point);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue,
        JsonSerializer serializer)
    {
        // Takes the first two numbers of a JSON array as X and Y; extra elements are ignored, and
        // fewer than two throw an index error.
        double[] value = serializer.Deserialize<JArray>(reader)!.Values<double>().ToArray();
        Point point = new Point(value[0], value[1]);
        return point;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        Point point = (Point)value!;
        // Writes the reverse form: point (0.3, 0.8) becomes the array [0.3, 0.8], which ReadJson
        // parses back.
        serializer.Serialize(writer, new JArray(point.X, point.Y));
    }
}
