/*
 * Describes the JSON of an intrusion alarm event for Json.NET. The attributes map snake_case keys
 * to the properties. The two nested classes hold the camera's name and, for each detected object,
 * its box, score and label.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Rallano.IDS.Models.DTOs.Socket.IntrusionDetection
{
    /// <summary>
    /// An "ids:alarm" of the backend: the frame and the objects found in it, boxes as fractions of
    /// the frame.
    /// </summary>
    public class IdsAlarmData
    {
        [JsonProperty("camera")]
        public AlarmCamera Camera { get; set; }

        [JsonProperty("camera_id")]
        public string CameraId { get; set; }

        [JsonProperty("frame")]
        public string FrameBase64 { get; set; }

        /// <summary>
        /// Starts as an empty list, so a message without the "objects" key gives zero detections
        /// instead of null.
        /// </summary>
        [JsonProperty("objects")]
        public List<DetectedObject> Objects { get; set; } = new List<DetectedObject>();

        public class AlarmCamera
        {
            [JsonProperty("name")]
            public string Name { get; set; }
        }

        public class DetectedObject
        {
            [JsonProperty("x")]
            public double X { get; set; }

            [JsonProperty("y")]
            public double Y { get; set; }

            [JsonProperty("width")]
            public double Width { get; set; }

            [JsonProperty("height")]
            public double Height { get; set; }

            /// <summary>
            /// The property name differs from its JSON key; the attribute fixes the key, so
            /// renaming the property keeps the wire format.
            /// </summary>
            [JsonProperty("probability")]
            public double ObjectProbability { get; set; }

            [JsonProperty("label")]
            public string Label { get; set; }
        }
    }
}
