// Stand-in of the VMS Configuration API (VideoOS.ConfigurationAPI): the stand-in site's configuration,
// which is empty, so GetChildItems finds no items. Only code that nothing starts reads it:
// SdkUtils.CameraListForUser, StreamingConfigs and the earlier version's MotionDetectionConfigs.

namespace VideoOS.ConfigurationAPI
{
    public class Property
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public string Value { get; set; }
    }

    public class ConfigurationItem
    {
        public string Path { get; set; }
        public string DisplayName { get; set; }
        public string ItemType { get; set; }
        public Property[] Properties { get; set; } = new Property[0];
    }

    public interface IConfigurationService
    {
        ConfigurationItem[] GetChildItems(string path);
    }

    public class ConfigurationService : IConfigurationService
    {
        public ConfigurationItem[] GetChildItems(string path) => new ConfigurationItem[0];
    }
}
