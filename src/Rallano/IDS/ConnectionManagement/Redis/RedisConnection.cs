/*
 * Base for the per-system Redis publishers. It holds the general and per-camera settings, one
 * RedisClient, and events for connection, errors and finished posts. Subclasses subscribe to
 * change events in Start and build and push their JSON in PostConfigs. The handlers here call
 * PostConfigs and then raise ConfigsReady, or raise ErrorOccured on failure.
 */
using Rallano.IDS.SettingsManagement;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Rallano.IDS.ConnectionManagement.Redis
{
    public abstract class RedisConnection
    {
        private RedisClient _redisClient;
        protected GeneralSettingsBase _generalSettings;
        protected IEnumerable<CameraSettingsBase> _settings;
        /// <summary>
        /// Host and port are read from the general settings on every use, so a changed address
        /// applies to the next call without rebuilding the client.
        /// </summary>
        private string _redisHost => _generalSettings.RedisHost;
        private int _redisPort => _generalSettings.RedisPort;
        public event EventHandler ErrorOccured;
        public event EventHandler Connected;
        public event EventHandler ConfigsReady;
        public abstract void Start();
        public abstract void PostConfigs();
        public RedisConnection(GeneralSettingsBase generalSettings, IEnumerable<CameraSettingsBase> settings)
        {
            _generalSettings = generalSettings;
            _settings = settings;
            _redisClient = new RedisClient();
        }
        public void TestConnection()
        {
            // The test runs on a new thread, so Connected and ErrorOccured fire on that thread,
            // not the caller's.
            var thrd = new Thread(new ThreadStart(() =>
            {
                try
                {
                    _redisClient.SetHost(_redisHost).SetPort(_redisPort)
                    .TestConnection();
                    Connected?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    // The exception itself is passed as the sender; EventArgs carries nothing.
                    ErrorOccured?.Invoke(e, EventArgs.Empty);
                }
            }));
            thrd.Start();
        }

        public void Close()
        {
        }

        /// <summary>
        /// Runs PostConfigs synchronously on the thread that raised the general-settings event,
        /// which blocks that thread during the Redis round trip.
        /// </summary>
        protected void OnGeneralSettingChanged(object sender, EventArgs e)
        {
            if (sender is GeneralSettingsBase settings)
            {
                try
                {
                    PostConfigs();
                    ConfigsReady?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception e1)
                {
                    ErrorOccured?.Invoke(e1, EventArgs.Empty);
                }
            }
        }

        protected void OnSettingChanged(object sender, EventArgs e)
        {
            if (sender is CameraSettingsBase)
            {
                // Per-camera changes post on the thread pool, so ConfigsReady or ErrorOccured fire
                // on a pool thread. Several quick changes can overlap, and the post that finishes
                // last is the one left in Redis.
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        PostConfigs();
                        ConfigsReady?.Invoke(this, EventArgs.Empty);
                    }
                    catch (Exception e2)
                    {
                        ErrorOccured?.Invoke(e2, EventArgs.Empty);
                    }
                });
            }
        }
        /// <summary>
        /// Refreshes host and port on the shared client just before each push.
        /// </summary>
        protected void PushConfig(CameraConfig cfg, string configKey)
        {
            _redisClient.SetHost(_redisHost).SetPort(_redisPort)
                .PushConfig(cfg, configKey);
        }
    }
}
