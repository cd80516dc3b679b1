/*
 * JSON shape of a detection's box. Newtonsoft maps the lowercase keys height, width, x and y onto
 * the float properties.
 */
namespace Rallano.IDS.Models.WebService
{
    using Newtonsoft.Json;

    [JsonObject("bbox")]
    public class BoundingBox
    {
        [JsonProperty("height")]
        public float Height { get; set; }

        [JsonProperty("width")]
        public float Width { get; set; }

        [JsonProperty("x")]
        public float X { get; set; }
       
        [JsonProperty("y")]
        public float Y { get; set; }
    }
}
