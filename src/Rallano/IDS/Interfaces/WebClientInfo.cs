/*
 * Holds two service URLs and an API key for a client.
 */
namespace Rallano.IDS.Interfaces
{
    public struct WebClientInfo
    {
        public string IdsUrl;
        public string GunUrl;
        public string ApiKey;
    }
}
