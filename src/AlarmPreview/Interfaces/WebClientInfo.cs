/*
 * Settings for the web client: two endpoint URLs and the API key header value.
 */
namespace AlarmPreview.Interfaces
{
    public struct WebClientInfo
    {
        // IDS
        public string IdsUrl;
        public string GunUrl;
        public string ApiKey;
    }
}
