/*
 * Integration tests for the service connections. They use subclasses that expose the protected
 * socket and Redis fields so tests can hook their events and state. They check that Initialize
 * connects both and reconnects the socket after a saved endpoint change, that a socket without a
 * token stays closed and silent, and that PostConfigs writes each service's camera list to Redis
 * and publishes a notice.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Rallano.IDS.AlarmManagement.IntrusionDetection;
using Rallano.IDS.ConnectionManagement.Ids;
using Rallano.IDS.ConnectionManagement.IntrusionDetection;
using Rallano.IDS.ConnectionManagement.OccupancyCounting;
using Rallano.IDS.ConnectionManagement.Redis;
using Rallano.IDS.ConnectionManagement.Socket;
using Rallano.IDS.SettingsManagement;
using StackExchange.Redis;
using Xunit;

namespace Rallano.IDS.Tests
{
    public class ServiceConnectionTests
    {
        /// <summary>
        /// Exposes the service's protected socket and Redis connections so the test can subscribe
        /// before Initialize.
        /// </summary>
        private class ObservedIdsService : IntrusionDetectionService
        {
            public SocketConnection Socket => _socketClient;
            public RedisConnection Redis => _redisConnection;
        }

        private class ObservedIdsSocket : IdsSocketClient
        {
            /// <summary>
            /// The socket counts as opened once its client field is set.
            /// </summary>
            public bool IsOpened => _client != null;
        }

        [Fact]
        public void InitializeConnectsTheSocketWithALoginTokenAndReconnectsOnASavedEndpoint()
        {
            var settings = SettingsManager.IdsGeneralSettings;
            var service = new ObservedIdsService();
            var socketConnections = 0;
            var redisConnected = false;
            // Interlocked is used because the event may fire on a different thread from the
            // waiting test.
            service.Socket.ConnectionEstablished += (s, e) => Interlocked.Increment(ref socketConnections);
            service.Redis.Connected += (s, e) => redisConnected = true;
            try
            {
                service.Initialize();
                // Initialize must bring up one socket connection and the Redis connection within
                // the wait time.
                Assert.True(Backend.WaitFor(() => socketConnections == 1 && redisConnected));

                // Saving a different host for the same machine must make the socket reconnect,
                // raising a second connection.
                settings.SetServerConfigs(GeneralSettingsBase.ServerType.WebService, "localhost", settings.WebServicePort);
                settings.SaveChanges();

                Assert.True(Backend.WaitFor(() => socketConnections == 2));
            }
            finally
            {
                // Disposes the service before restoring the host, so the restore does not trigger
                // another reconnect.
                service.Dispose();
                settings.SetServerConfigs(GeneralSettingsBase.ServerType.WebService, "127.0.0.1", settings.WebServicePort);
                settings.SaveChanges();
            }
        }

        [Fact]
        public void WithNoTokenTheSocketStaysUnconnected()
        {
            var settings = SettingsManager.IdsGeneralSettings;
            var port = settings.WebServicePort;
            // The socket is constructed while the web service port is 1, where nothing listens,
            // and the port is restored right after. Only what the constructor picked up sees the
            // closed port.
            settings.SetServerConfigs(GeneralSettingsBase.ServerType.WebService, settings.WebServiceHost, 1);
            var socket = new ObservedIdsSocket();
            settings.SetServerConfigs(GeneralSettingsBase.ServerType.WebService, settings.WebServiceHost, port);
            var errors = 0;
            socket.ErrorOccured += (s, e) => errors++;

            socket.Connect();

            // Connect opens no client and raises no ErrorOccured.
            Assert.False(socket.IsOpened);
            Assert.Equal(0, errors);
        }

        [Fact]
        public void PostConfigsStoresEachCameraListAndPublishesLoaded()
        {
            using (var redis = ConnectionMultiplexer.Connect("127.0.0.1:6379"))
            {
                var notices = new BlockingCollection<string>();
                // The subscription runs on a Redis thread, so the notices go into a
                // BlockingCollection that the test can wait on.
                redis.GetSubscriber().Subscribe(RedisChannel.Literal("vms:event"), (channel, message) => notices.Add(message));
                var database = redis.GetDatabase();
                // Deletes both keys first so the values read below can only come from PostConfigs.
                database.KeyDelete(new RedisKey[] { "ids-system-config:cameras", "ocs-system-config:cameras" });

                new IdsRedisConnection().PostConfigs();
                new OcsRedisConnection().PostConfigs();

                // Each key holds a JSON array with one object whose list is empty.
                Assert.Equal("[{\"list\":[]}]", (string)database.StringGet("ids-system-config:cameras"));
                Assert.Equal("[{\"list\":[]}]", (string)database.StringGet("ocs-system-config:cameras"));
                // One notice is expected per PostConfigs call, each naming "loaded"; each take
                // waits up to 5 seconds.
                for (var i = 0; i < 2; i++)
                {
                    Assert.True(notices.TryTake(out var notice, TimeSpan.FromSeconds(5)));
                    Assert.Contains("\"loaded\"", notice);
                }
            }
        }
    }
}
