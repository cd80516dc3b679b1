using System.Collections.Generic;
using Newtonsoft.Json;

namespace Rallano.IDS.Models.DTOs.Api.Options
{
    /// <summary>
    /// The occupancy counting config, with the counting line.
    /// </summary>
    public class AddCameraConfigOptionsOcs : AddCameraConfigOptions
    {
        [JsonProperty("line_points")]
        public List<List<double>> LinePoints { get; set; } = new List<List<double>>();
    }
}
