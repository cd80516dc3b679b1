using System;
using System.Collections.Generic;
using NLog;
using Rallano.IDS.ConnectionManagement.Redis;
using Rallano.IDS.ConnectionManagement.Socket;
using Rallano.IDS.IdsDbService;
using Rallano.IDS.SettingsManagement;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Rallano.IDS.Services
{
    /// <summary>
    /// Joins a tab's outside parties to its service: the VMS new-alarm messages, the Redis connection,
    /// the backend socket and the general settings. Alarms for the tab come out of AlarmReceived, with
    /// the IdsAlarm as sender.
    /// </summary>
    public abstract class ServiceBase : IDisposable
    {
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly Lazy<DbClient> _lazyDbClient = new Lazy<DbClient>(() => new DbClient());
        protected readonly RedisConnection _redisConnection;
        protected readonly SocketConnection _socketClient;
        protected readonly GeneralSettingsBase _generalSettings;
        /// <summary>
        /// Running count per camera, for occupancy counting.
        /// </summary>
        protected readonly Dictionary<FQID, int> _countDict = new Dictionary<FQID, int>();
        protected bool _isInitialized;

        private MessageCommunication _messageCommunication;
        private object _newAlarmFilter;

        public event EventHandler AlarmReceived;

        protected ServiceBase(RedisConnection redisConnection, SocketConnection socketConnection, GeneralSettingsBase generalSettings)
        {
            _redisConnection = redisConnection;
            _socketClient = socketConnection;
            _generalSettings = generalSettings;
        }

        /// <summary>
        /// The config database, opened on first use.
        /// </summary>
        protected DbClient _dbClient => _lazyDbClient.Value;

        /// <summary>
        /// Joins the handlers and starts the connections, once; later calls do nothing.
        /// </summary>
        public virtual void Initialize()
        {
            if (_isInitialized) return;

            var serverId = EnvironmentManager.Instance.MasterSite.ServerId;
            MessageCommunicationManager.Start(serverId);
            _messageCommunication = MessageCommunicationManager.Get(serverId);
            _newAlarmFilter = _messageCommunication.RegisterCommunicationFilter(NewAlarmMessageHandler,
                new CommunicationIdFilter(MessageId.Server.NewAlarmIndication));

            _redisConnection.Connected += OnRedisConnected;
            _redisConnection.ConfigsReady += OnRedisConfigsReady;
            _redisConnection.ErrorOccured += OnRedisErrorOccured;
            _socketClient.ConnectionEstablished += OnSocketConnectionEstablished;
            _socketClient.Disconnected += OnSocketDisconnected;
            _socketClient.ErrorOccured += OnSocketErrorOccured;
            _generalSettings.SocketConfigChanged += OnSocketConfigChanged;

            _redisConnection.Start();
            _redisConnection.TestConnection();
            _socketClient.Connect();

            _isInitialized = true;
        }

        protected void OnAlarmReceived(object sender, EventArgs e)
        {
            AlarmReceived?.Invoke(sender, e);
        }

        protected abstract object NewAlarmMessageHandler(Message message, FQID destination, FQID sender);
        protected abstract void OnSocketConfigChanged(object sender, EventArgs e);
        protected abstract void OnSocketErrorOccured(object sender, EventArgs e);
        protected abstract void OnSocketConnectionEstablished(object sender, EventArgs e);
        protected abstract void OnSocketDisconnected(object sender, EventArgs e);
        protected abstract void OnRedisConfigsReady(object sender, EventArgs e);
        protected abstract void OnRedisConnected(object sender, EventArgs e);
        protected abstract void OnRedisErrorOccured(object sender, EventArgs e);
        public abstract int RemoveCameraConfigFromDatabase(string cameraId);

        /// <summary>
        /// Stops the alarm messages and closes the socket, without the reconnect a disconnect
        /// otherwise brings.
        /// </summary>
        public void Dispose()
        {
            if (_isInitialized)
            {
                _messageCommunication.UnRegisterCommunicationFilter(_newAlarmFilter);
                _socketClient.Disconnected -= OnSocketDisconnected;
                _generalSettings.SocketConfigChanged -= OnSocketConfigChanged;
            }
            _socketClient.Disconnect();
            _redisConnection.Close();
            if (_lazyDbClient.IsValueCreated) _dbClient.Dispose();
        }
    }
}
