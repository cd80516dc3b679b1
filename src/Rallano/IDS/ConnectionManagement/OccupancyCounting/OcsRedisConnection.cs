/*
 * Publishes occupancy-counting camera configuration to Redis. PostConfigs turns each OCS camera
 * setting into a CameraSetting with its line and mask points, renders it through OcsCameraConfig
 * and stores it under a fixed key. Start makes per-camera changes, Redis-config changes and
 * threshold changes all trigger a fresh post.
 */
using Rallano.IDS.ConnectionManagement.Redis;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.SettingsManagement.OccupancyCounting;
using System;
using VideoOS.Platform;

namespace Rallano.IDS.ConnectionManagement.OccupancyCounting
{
    public class OcsRedisConnection : RedisConnection
    {
        private readonly string _cameraConfigKey = "ocs-system-config:cameras";
        public OcsRedisConnection() : base(SettingsManager.OcsGeneralSettings, SettingsManager.OcsSettings.Values)
        {
        }

        public override void Start()
        {
            foreach (var s in _settings)
            {
                s.SettingsChanged += new EventHandler(OnSettingChanged);
            }
            (_generalSettings as OccupancyCountingGeneralSettings).RedisConfigChanged += OnGeneralSettingChanged;
            (_generalSettings as OccupancyCountingGeneralSettings).ThresholdsChanged += OnGeneralSettingChanged;
        }

        public override void PostConfigs()
        {
            CameraConfig config = new OcsCameraConfig();

            foreach (var set in SettingsManager.OcsSettings)
            {
                var c =
                new CameraSetting
                {
                    BuildingId = set.Value.BuildingId(),
                    CameraName = set.Value.Camera.Name,
                    CameraId = set.Key.ObjectId.ToString(),
                    CameraURL = set.Value.Camera.RtspSource
                };

                // MaskLine points go to LinePoints and MaskBox points to MaskPoints; the point
                // order is kept as listed.
                foreach (var p in set.Value.MaskLine)
                {
                    c.LinePoints.Add(new Point(p.X, p.Y));
                }
                foreach (var p in set.Value.MaskBox)
                {
                    c.MaskPoints.Add(new Point(p.X, p.Y));
                }
                config.AddToCameraSettings(c);

            }
            var cfgStr = config.ConvertToString();
            PushConfig(config, _cameraConfigKey);
        }
    }
}
