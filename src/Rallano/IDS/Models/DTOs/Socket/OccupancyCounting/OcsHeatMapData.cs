using Newtonsoft.Json;

namespace Rallano.IDS.Models.DTOs.Socket.OccupancyCounting
{
    /// <summary>
    /// A "heatmap:&lt;camera id&gt;" event of the backend.
    /// </summary>
    public class OcsHeatMapData
    {
        [JsonProperty("camera_id")]
        public string CameraId { get; set; }

        [JsonProperty("heatmap")]
        public string HeatMapBase64String { get; set; }
    }
}
