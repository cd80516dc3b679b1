/*
 * Builds the intrusion-detection camera list as JSON. Each stored CameraSetting becomes one object
 * holding its name, URL, id, building and mask polygon. The object type comes from the IDS
 * settings. The remaining fields are fixed: manufacturer, stream type, GPU index, active flags,
 * category and an all-day alert schedule.
 */
using Newtonsoft.Json.Linq;
using Rallano.IDS.Interfaces;
using Rallano.IDS.SettingsManagement;

namespace Rallano.IDS.ConnectionManagement.IntrusionDetection
{
    public class IdsCameraConfig : CameraConfig
    {
        protected override JArray GenerateConfigObject()
        {
            var JList = new JArray();
            foreach (var conf in _cameraSettings)
            {
                JList.Add(new JObject() {
                    ["name"] = new JValue(conf.CameraName),
        			["manufacturer"] = new JValue("other"),
        			["type"] = new JValue("rtsp"),
        			["camera"] = new JValue(conf.CameraURL),
        			["id"] = new JValue(conf.CameraId),
        			["building"] = new JValue(conf.BuildingId),
        			["gpu"] = new JValue(0),
        			["active"] = new JValue(true),
        			["category"] = new JValue("ids"),
        			["ooi"] = new JValue(CameraSettingsBase.ObjectTypeToStringForRedis(SettingsManager.GetIdsSettingByCamId(conf.CameraId).ObjectType)),
        			["active_area"] = new JValue(1),
        			["mask_points"] = new JArray(GeneratePointArray(conf.MaskPoints)),
        			["alert_schedule"] = new JValue("00:00-23:59")
                });
            }
            // The result is wrapped as a one-element array holding { "list": [...] }; with no
            // settings it is [{ "list": [] }].
            var JFinal = new JArray();
            JFinal.Add(new JObject() { ["list"] = JList });
            return JFinal;
        }
    }
}
