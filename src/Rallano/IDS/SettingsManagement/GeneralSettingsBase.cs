/*
 * Base for general settings, holding host and port pairs for the Redis, socket and web service
 * servers plus their change events. SetServerConfigs only updates the in-memory values for the
 * chosen server type. A subclass's SaveChanges compares those values with the stored settings,
 * persists them and raises the matching events through the protected On methods. The On methods
 * pass on whatever sender they are given.
 */
using System;

namespace Rallano.IDS.SettingsManagement
{
    public abstract class GeneralSettingsBase
    {
        /// <summary>
        /// Selects which host and port pair SetServerConfigs writes.
        /// </summary>
        public enum ServerType
        {
            Redis,
            Socket,
            WebService
        }

        /// <summary>
        /// Event invoked when some general setting is changed
        /// </summary>
        public event EventHandler SettingsChanged;

        /// <summary>
        /// Event invoked when Redis config is changed
        /// </summary>
        public event EventHandler RedisConfigChanged;

        /// <summary>
        /// Event invoked when Socket config is changed
        /// </summary>
        public event EventHandler SocketConfigChanged;

        /// <summary>
        /// Event invoked when Web service config is changed
        /// </summary>
        public event EventHandler WebServiceConfigChanged;

        /// <summary>
        /// The setters are protected, so outside code changes these values only through
        /// SetServerConfigs.
        /// </summary>
        public string RedisHost { get; protected set; }
        public int RedisPort { get; protected set; }
        public string SocketHost { get; protected set; }
        public int SocketPort { get; protected set; }
        public string WebServiceHost { get; protected set; }
        public int WebServicePort { get; protected set; }

        /// <summary>
        /// Each server type changes only its own pair, and a value outside the enum matches no case
        /// and changes nothing. No event is raised here; events come from the subclass's
        /// SaveChanges.
        /// </summary>
        public void SetServerConfigs(ServerType serverType, string host, int port)
        {
            switch (serverType)
            {
                case ServerType.Redis:
                    SetRedisServerConfigs(host, port);
                    break;
                case ServerType.Socket:
                    SetSocketServerConfigs(host, port);
                    break;
                case ServerType.WebService:
                    SetWebServiceServerConfigs(host, port);
                    break;
            }
        }

        private void SetRedisServerConfigs(string host, int port)
        {
            RedisHost = host;
            RedisPort = port;
        }

        private void SetSocketServerConfigs(string host, int port)
        {
            SocketHost = host;
            SocketPort = port;
        }

        private void SetWebServiceServerConfigs(string host, int port)
        {
            WebServiceHost = host;
            WebServicePort = port;
        }

        /// <summary>
        /// Save changes to user settings file
        /// </summary>
        public abstract void SaveChanges();

        /// <summary>
        /// Subclasses raise SettingsChanged at the end of every SaveChanges call, even when no
        /// value differed.
        /// </summary>
        protected virtual void OnSettingsChanged(object sender, EventArgs e)
        {
            SettingsChanged?.Invoke(sender, e);
        }

        protected virtual void OnRedisConfigChanged(object sender, EventArgs e)
        {
            RedisConfigChanged?.Invoke(sender, e);
        }

        protected virtual void OnSocketConfigChanged(object sender, EventArgs e)
        {
            SocketConfigChanged?.Invoke(sender, e);
        }

        protected virtual void OnWebServiceConfigChanged(object sender, EventArgs e)
        {
            WebServiceConfigChanged?.Invoke(sender, e);
        }
    }
}
