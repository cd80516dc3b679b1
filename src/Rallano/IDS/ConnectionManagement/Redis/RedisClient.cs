/*
 * Talks to Redis with short-lived connections. Each call opens a new connection to the configured
 * host and port, blocks until the work is done and then disposes the connection. The setters
 * return the same instance so they can be chained before a call.
 */
using RedisBoost;
using Rallano.IDS.Interfaces;
using System;

namespace Rallano.IDS.ConnectionManagement.Redis
{
    public class RedisClient
    {
        private string _host;
        private int _port;
        private string _password;
        private string _cameraConfigKey = "vms:cameras";
        /// <summary>
        /// Channel on which the fixed "loaded" message is published after a config write.
        /// </summary>
        private string _notificationChannel = "vms:event";
        public void TestConnection()
        {
            try
            {
                // Opening and disposing the connection is the whole test. Because .Result wraps
                // failures in an AggregateException, e.Message is that wrapper's text.
                using (var rdb = RedisBoost.RedisClient.ConnectAsync(_host, _port).Result) { }
            } catch (Exception e)
            {
                throw new Exception($"Cannot connect to Redis {_host}:{_port}\n error: {e.Message}");
            }
        }
        public RedisClient SetHost(string host)
        {
            _host = host;
            return this;
        }
        public RedisClient SetPort(int port)
        {
            _port = port;
            return this;
        }
        public RedisClient SetPassword(string password)
        {
            _password = password;
            return this;
        }
        public RedisClient PushConfig(ICameraConfig config, string configKey)
        {
            using (var rdb = RedisBoost.RedisClient.ConnectAsync(_host, _port).Result)
            {
                // The key is written before the notification is published, so a subscriber that
                // reads the key on "loaded" sees the new value.
                rdb.SetAsync(configKey, config.ConvertToString())
                    .GetAwaiter().GetResult();
                rdb.PublishAsync(_notificationChannel, "{ \"message\": \"loaded\", \"type\": 0, \"data\": { } }")
                    .GetAwaiter().GetResult();
            }
            return this;
        }
        /// <summary>
        /// Publishes the same "loaded" message without writing any key.
        /// </summary>
        public void Notify()
        {
            using (var rdb = RedisBoost.RedisClient.ConnectAsync(_host, _port).Result)
            {
                rdb.PublishAsync(_notificationChannel, "{ \"message\": \"loaded\", \"type\": 0, \"data\": { } }")
                    .GetAwaiter().GetResult();
            }
        }
    }
}
