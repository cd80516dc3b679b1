/*
 * Opens an app-style .config file from the plugin's directory and reads appSettings values from
 * it. Load must succeed before GetValueByKey is called, because Current is null until then.
 */
using System;
using System.Configuration;
using System.IO;

namespace Rallano.IDS.Common
{
	public class ConfigurationFileReader
	{
		public Configuration Current { get; set; }

		public ConfigurationFileReader Load(string configFileName)
		{
			if (String.IsNullOrEmpty(configFileName))
				throw new ArgumentNullException(nameof(configFileName));

			// Relative names resolve against the plugin directory. An absolute name replaces that
			// directory entirely under Path.Combine.
			var configPath = Path.Combine(Constants.PluginPath, configFileName);
			if (!File.Exists(configPath))
				throw new FileNotFoundException(nameof(configFileName), configPath);

			ExeConfigurationFileMap map = new ExeConfigurationFileMap { ExeConfigFilename = configPath };
			Current = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
			return this;
		}

        public string GetValueByKey(string key)
		{
            // Returns null for a key that is not present instead of throwing.
            return Current.AppSettings.Settings[key]?.Value;
		}
	}
}
