using Newtonsoft.Json;

namespace Rallano.IDS.Models.DTOs.Api
{
    /// <summary>
    /// Body of a backend call that carries options.
    /// </summary>
    public class ApiRequestModel<T>
    {
        [JsonProperty("options")]
        public T Options { get; set; }
    }
}
