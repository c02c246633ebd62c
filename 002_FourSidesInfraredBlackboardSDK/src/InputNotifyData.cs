/*
 * Defines the JSON shape of one touch notification sent to SDK clients, plus the converter that
 * writes WPF points as two-number arrays. With the camelCase flag on the enum converter, Scope is
 * written as text such as "left" rather than as a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows;

namespace FourSidesInfraredBlackboardSDK
{
    /// <summary>
    /// 输入桥事件参数
    /// </summary>
    public class InputNotifyData
    {
        /// <summary>
        /// 事件名称
        /// </summary>
        [JsonProperty("event")]
        public string? Event { get; set; }

        /// <summary>
        /// 触控点ID，唯一标识符
        /// </summary>
        [JsonProperty("id")]
        public string? ID { get; set; }

        /// <summary>
        /// 触控行为：
        /// - 手指：write
        /// - 板擦：erase
        /// </summary>
        [JsonProperty("action")]
        public string? Action { get; set; }

        /// <summary>
        /// 屏幕区域百分比坐标（0位屏幕左上角，1位屏幕右下角） 
        /// </summary>
        [JsonProperty("coordinatePoint")]
        [JsonConverter(typeof(PointConverter))]
        public Point CoordinatePoint { get; set; }

        /// <summary>
        /// 区域：左区域=0，右区域=1
        /// </summary>
        [JsonProperty("scope")]
        [JsonConverter(typeof(StringEnumConverter), true)]
        public Scope Scope { get; set; }
    }

    /// <summary>
    /// WPF的Point与JSON之间的转换器。因为WPF的Point的默认的JSON序列化成{"X":0,"Y":0}，与Android、WebJS中Point序列化成[0, 0]不一致。
    /// </summary>
    public class PointConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Point);
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            // Reads the array and keeps the first two numbers as X and Y. Extra elements are
            // ignored, and an array with fewer than two throws on the index.
            double[] value = serializer.Deserialize<JArray>(reader).Values<double>().ToArray();
            return new Point(value[0], value[1]);
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            Point point = (Point)value!;
            // A point (0.25, 0.6) is written as [0.25,0.6].
            serializer.Serialize(writer, new JArray(point.X, point.Y));
        }
    }

    /// <summary>
    /// Carries one InputNotifyData through the events that pass touch notifications from the input
    /// source up to the WebSocket service.
    /// </summary>
    public class InputNotifyDataEventArgs : EventArgs
    {
        public InputNotifyData? Data { get; set; }
    }
}
