/*
 * One entry of the reply's data array, holding the frame as a base64 string and the detections
 * found in it.
 */
namespace Rallano.IDS.Models.WebService
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    internal class SingleFrameDetection
    {
        [JsonProperty("frame")]
        public string ImageFrameBase64 { get; set; }

        [JsonProperty("detections")]
        public List<Detection> Detections { get; set; }
    }
}
