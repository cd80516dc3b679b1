using System.Collections.Generic;
using Newtonsoft.Json;

namespace Rallano.IDS.Models.DTOs.Api.Options
{
    /// <summary>
    /// A camera's detection config for the backend, named as in the Redis camera list; points are
    /// [x, y] pairs.
    /// </summary>
    public class AddCameraConfigOptions
    {
        [JsonProperty("ooi")]
        public string OOI { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("active_area")]
        public int ActiveArea { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        [JsonProperty("alert_schedule")]
        public string AlertSchedule { get; set; }

        [JsonProperty("mask_points")]
        public List<List<double>> MaskPoints { get; set; } = new List<List<double>>();
    }
}
