using Newtonsoft.Json;

namespace Rallano.IDS.Models.DTOs.Api.Payloads
{
    /// <summary>
    /// The ids the backend gave a camera: its camera id and the id of its binding to a source.
    /// </summary>
    public class AddCameraPayload
    {
        [JsonProperty("camera_id")]
        public string CameraId { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
