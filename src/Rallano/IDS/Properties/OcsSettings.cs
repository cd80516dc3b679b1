using System.Configuration;

namespace Rallano.IDS
{
    /// <summary>
    /// User settings of the occupancy counting tab: where its Redis server and analytics backend are, and
    /// its alarm thresholds.
    /// </summary>
    public sealed class OcsSettings : UserSettingsBase
    {
        public static OcsSettings Default { get; } = (OcsSettings)Synchronized(new OcsSettings());

        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string RedisHost { get => (string)this[nameof(RedisHost)]; set => this[nameof(RedisHost)] = value; }

        [UserScopedSetting, DefaultSettingValue("6379")]
        public int RedisPort { get => (int)this[nameof(RedisPort)]; set => this[nameof(RedisPort)] = value; }

        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string SocketHost { get => (string)this[nameof(SocketHost)]; set => this[nameof(SocketHost)] = value; }

        [UserScopedSetting, DefaultSettingValue("8080")]
        public int SocketPort { get => (int)this[nameof(SocketPort)]; set => this[nameof(SocketPort)] = value; }

        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string WebServiceHost { get => (string)this[nameof(WebServiceHost)]; set => this[nameof(WebServiceHost)] = value; }

        [UserScopedSetting, DefaultSettingValue("8080")]
        public int WebServicePort { get => (int)this[nameof(WebServicePort)]; set => this[nameof(WebServicePort)] = value; }

        [UserScopedSetting, DefaultSettingValue("100")]
        public int MaxThreshold { get => (int)this[nameof(MaxThreshold)]; set => this[nameof(MaxThreshold)] = value; }

        [UserScopedSetting, DefaultSettingValue("80")]
        public int WarningThreshold { get => (int)this[nameof(WarningThreshold)]; set => this[nameof(WarningThreshold)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int StartingPoint { get => (int)this[nameof(StartingPoint)]; set => this[nameof(StartingPoint)] = value; }
    }
}
