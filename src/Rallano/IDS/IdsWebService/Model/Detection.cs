/*
 * One detected object from the service's JSON: its box, class label and probability. The keys are
 * bbox, class and probability.
 */
namespace Rallano.IDS.Models.WebService
{
    using Newtonsoft.Json;

    public class Detection
    {
        [JsonProperty("bbox")]
        public BoundingBox BoundingBox { get; set; }

        [JsonProperty("class")]
        public string ClassName { get; set; }

        [JsonProperty("probability")]
        public float Probability { get; set; }
    }

}
