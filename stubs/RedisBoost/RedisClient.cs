// Replacement of the RedisBoost client, with the members the plug-in calls; it hands each call on to
// StackExchange.Redis.
using System;
using System.Threading.Tasks;
using StackExchange.Redis;

namespace RedisBoost
{
    public interface IRedisClient : IDisposable
    {
        Task SetAsync(string key, string value);
        Task<long> PublishAsync(string channel, string message);
    }

    public class RedisClient : IRedisClient
    {
        private readonly ConnectionMultiplexer _connection;

        private RedisClient(ConnectionMultiplexer connection)
        {
            _connection = connection;
        }

        /// <summary>Fails when no Redis server answers at host:port.</summary>
        public static async Task<IRedisClient> ConnectAsync(string host, int port)
        {
            var options = new ConfigurationOptions { EndPoints = { { host, port } }, ConnectRetry = 1 };
            return new RedisClient(await ConnectionMultiplexer.ConnectAsync(options));
        }

        public Task SetAsync(string key, string value) => _connection.GetDatabase().StringSetAsync(key, value);

        public Task<long> PublishAsync(string channel, string message) =>
            _connection.GetSubscriber().PublishAsync(RedisChannel.Literal(channel), message);

        /// <summary>Lets the commands already sent complete, then closes the connection.</summary>
        public void Dispose() => _connection.Dispose();
    }
}
