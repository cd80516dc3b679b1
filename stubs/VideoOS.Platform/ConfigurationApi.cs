// Stand-in of the VMS Configuration API (VideoOS.ConfigurationAPI): the site's configuration items,
// held in memory by path. Items are declared with AddChildItem.
using System.Collections.Generic;
using System.Linq;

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
        private static readonly Dictionary<string, List<ConfigurationItem>> Children = new Dictionary<string, List<ConfigurationItem>>();

        public static ConfigurationItem AddChildItem(string parentPath, ConfigurationItem item)
        {
            lock (Children)
            {
                if (!Children.ContainsKey(parentPath)) Children[parentPath] = new List<ConfigurationItem>();
                Children[parentPath].Add(item);
            }
            return item;
        }

        public ConfigurationItem[] GetChildItems(string path)
        {
            lock (Children) return Children.TryGetValue(path, out var items) ? items.ToArray() : new ConfigurationItem[0];
        }
    }
}
