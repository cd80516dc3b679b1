/*
 * Gives each tab's settings class its own copy of six connection values: Redis host and port,
 * socket host and port, and web service host and port. Every host defaults to the loopback
 * address.
 */
using System.Configuration;

namespace Rallano.IDS
{
    /// <summary>
    /// User settings of a tab: where its Redis server and analytics backend are.
    /// </summary>
    public abstract class ServerSettingsBase : UserSettingsBase
    {
        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string RedisHost { get => (string)this[nameof(RedisHost)]; set => this[nameof(RedisHost)] = value; }

        /// <summary>
        /// The settings store converts the string default to the property's int type when the value
        /// is first read, so "6379" comes back as the number 6379.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("6379")]
        public int RedisPort { get => (int)this[nameof(RedisPort)]; set => this[nameof(RedisPort)] = value; }

        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string SocketHost { get => (string)this[nameof(SocketHost)]; set => this[nameof(SocketHost)] = value; }

        /// <summary>
        /// The socket and the web service both default to port 8080, so on a fresh install they
        /// point at one server.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("8080")]
        public int SocketPort { get => (int)this[nameof(SocketPort)]; set => this[nameof(SocketPort)] = value; }

        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string WebServiceHost { get => (string)this[nameof(WebServiceHost)]; set => this[nameof(WebServiceHost)] = value; }

        [UserScopedSetting, DefaultSettingValue("8080")]
        public int WebServicePort { get => (int)this[nameof(WebServicePort)]; set => this[nameof(WebServicePort)] = value; }
    }
}
