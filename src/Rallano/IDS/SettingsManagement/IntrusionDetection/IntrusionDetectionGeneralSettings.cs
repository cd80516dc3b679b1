/*
 * Intrusion detection general settings backed by the IdsSettings application settings. The
 * constructor copies the stored host and port values into the base properties. SaveChanges writes
 * edited values back group by group and raises a group's event only when its host or port
 * differed. It then saves the settings and raises SettingsChanged.
 */
using System;

namespace Rallano.IDS.SettingsManagement.IntrusionDetection
{
    public class IntrusionDetectionGeneralSettings : GeneralSettingsBase
    {
        public IntrusionDetectionGeneralSettings() : base()
        {
            RedisHost = IdsSettings.Default.RedisHost;
            RedisPort = IdsSettings.Default.RedisPort;
            SocketHost = IdsSettings.Default.SocketHost;
            SocketPort = IdsSettings.Default.SocketPort;
            WebServiceHost = IdsSettings.Default.WebServiceHost;
            WebServicePort = IdsSettings.Default.WebServicePort;
        }

        public override void SaveChanges()
        {
            // Group events fire before IdsSettings.Default.Save, so handlers see the new values in
            // memory but not yet on disk. SettingsChanged fires last, even when nothing differed.
            SetRedisServerConfigs();
            SetSocketServerConfigs();
            SetWebServiceConfig();
            IdsSettings.Default.Save();
            OnSettingsChanged(this, EventArgs.Empty);
        }

        private void SetWebServiceConfig()
        {
            // A flag is used, and not an event per value, so one group raises at most one event;
            // changing host and port together raises WebServiceConfigChanged once.
            bool isConfigChanged = false;
            if (IdsSettings.Default.WebServiceHost != WebServiceHost)
            {
                IdsSettings.Default.WebServiceHost = WebServiceHost;
                isConfigChanged = true;
            }

            if (IdsSettings.Default.WebServicePort != WebServicePort)
            {
                IdsSettings.Default.WebServicePort = WebServicePort;
                isConfigChanged = true;
            }

            if (isConfigChanged)
            {
                OnWebServiceConfigChanged(this, EventArgs.Empty);
            }
        }

        private void SetRedisServerConfigs()
        {
            // Same pattern as the web service group: copy each differing value, then raise
            // RedisConfigChanged once if either value changed.
            bool isConfigChanged = false;
            if (IdsSettings.Default.RedisHost != RedisHost)
            {
                IdsSettings.Default.RedisHost = RedisHost;
                isConfigChanged = true;
            }

            if (IdsSettings.Default.RedisPort != RedisPort)
            {
                IdsSettings.Default.RedisPort = RedisPort;
                isConfigChanged = true;
            }

            if (isConfigChanged)
            {
                OnRedisConfigChanged(this, EventArgs.Empty);
            }
        }

        private void SetSocketServerConfigs()
        {
            bool isConfigChanged = false;
            if (IdsSettings.Default.SocketHost != SocketHost)
            {
                IdsSettings.Default.SocketHost = SocketHost;
                isConfigChanged = true;
            }

            if (IdsSettings.Default.SocketPort != SocketPort)
            {
                IdsSettings.Default.SocketPort = SocketPort;
                isConfigChanged = true;
            }

            if (isConfigChanged)
            {
                OnSocketConfigChanged(this, EventArgs.Empty);
            }
        }
    }
}
