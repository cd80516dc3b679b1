using Newtonsoft.Json;

namespace Rallano.IDS.Models.DTOs.Socket.OccupancyCounting
{
    /// <summary>
    /// An "ocs:alarm" of the backend: the count it saw, the change to add, and an optional frame.
    /// </summary>
    public class OcsAlarmData
    {
        [JsonProperty("camera_id")]
        public string CameraId { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("counter")]
        public int Counter { get; set; }

        [JsonProperty("image")]
        public string Base64Image { get; set; }
    }
}
