/*
 * Publishes intrusion-detection camera configuration to Redis and republishes it when settings
 * change. PostConfigs copies each IDS camera setting's building, name, id, RTSP URL and mask box
 * into a CameraSetting. It renders the settings through IdsCameraConfig and stores the result
 * under a fixed key. Start hooks per-camera and Redis-config change events to the base handlers,
 * which call PostConfigs again.
 */
using Rallano.IDS.ConnectionManagement.Redis;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.SettingsManagement.IntrusionDetection;
using VideoOS.Platform;

namespace Rallano.IDS.ConnectionManagement.IntrusionDetection
{
    public class IdsRedisConnection : RedisConnection
    {
        private readonly string _cameraConfigKey = "ids-system-config:cameras";
        public IdsRedisConnection() : base(SettingsManager.IdsGeneralSettings, SettingsManager.IdsSettings.Values) { }

        public override void PostConfigs()
        {
            CameraConfig config = new IdsCameraConfig();
            foreach (var set in SettingsManager.IdsSettings)
            {
                var c =
                new CameraSetting
                {
                    BuildingId = set.Value.BuildingId(),
                    CameraName = set.Value.Camera.Name,
                    CameraId = set.Key.ObjectId.ToString(),
                    CameraURL = set.Value.Camera.RtspSource
                };
                foreach (var p in set.Value.MaskBox)
                {
                    c.MaskPoints.Add(new Point(p.X, p.Y));
                }
                config.AddToCameraSettings(c);
            }

            PushConfig(config, _cameraConfigKey);
        }

        public override void Start()
        {
            foreach (var s in _settings)
            {
                // Each Start call adds another subscription, so calling it twice would post the
                // config twice per change.
                s.SettingsChanged += new System.EventHandler(OnSettingChanged);
            }
            (_generalSettings as IntrusionDetectionGeneralSettings).RedisConfigChanged += OnGeneralSettingChanged;
        }
    }
}
