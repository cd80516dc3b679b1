using VideoOS.ConfigurationAPI;

namespace AlarmPreview.AlarmManagement
{
    public static class ConfigurationApiClient
    {
        /// <summary>
        /// The Configuration API of the site the plug-in is logged in to.
        /// </summary>
        public static IConfigurationService CreateClient()
        {
            return new ConfigurationService();
        }
    }
}
