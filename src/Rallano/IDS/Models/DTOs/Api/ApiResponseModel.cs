using Newtonsoft.Json;

namespace Rallano.IDS.Models.DTOs.Api
{
    /// <summary>
    /// Body of a backend reply; the payload holds what the call returns.
    /// </summary>
    public class ApiResponseModel<T>
    {
        [JsonProperty("payload")]
        public T Payload { get; set; }
    }
}
