/*
 * Top-level JSON reply; its data array is read into a list of per-frame results.
 */
namespace Rallano.IDS.Models.WebService
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    internal class IDSResponse
    {
        [JsonProperty("data")]
        public List<SingleFrameDetection> PerFrameDetections { get; set; }
    }
}
