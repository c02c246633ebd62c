/*
 * A left/right scope whose members carry lowercase JSON property names.
 */
using Newtonsoft.Json;

namespace FourSidesInfraredBlackboardSDK
{
    public enum Scope
    {
        [JsonProperty("left")]
        Left,
        [JsonProperty("right")]
        Right
    }
}
