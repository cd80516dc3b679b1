/*
 * Holds the options panel's three user-scoped values in the application settings store, read and
 * written by name through the indexer. Default is one synchronized instance shared by all callers.
 */
using System.Configuration;

namespace Rallano.IDS
{
    /// <summary>
    /// User settings of the options panel: the ONVIF bridge that serves the cameras' RTSP streams.
    /// </summary>
    public sealed class GlobalSettings : UserSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized.
        /// </summary>
        public static GlobalSettings Default { get; } = (GlobalSettings)Synchronized(new GlobalSettings());

        [UserScopedSetting, DefaultSettingValue("")]
        public string OnvifBridgeUserName { get => (string)this[nameof(OnvifBridgeUserName)]; set => this[nameof(OnvifBridgeUserName)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OnvifBridgeUserPassword { get => (string)this[nameof(OnvifBridgeUserPassword)]; set => this[nameof(OnvifBridgeUserPassword)] = value; }

        /// <summary>
        /// A new user starts with empty credentials and the loopback address.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string OnvifBridgeIp { get => (string)this[nameof(OnvifBridgeIp)]; set => this[nameof(OnvifBridgeIp)] = value; }
    }
}
