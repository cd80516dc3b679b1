/*
 * Builds the occupancy-counting camera list as JSON in the same shape as the intrusion list. It
 * uses category "ocs", adds a fixed loitering value of 1 and adds a line_points array next to
 * mask_points. Each camera's object type is looked up from the OCS settings by its id string.
 */
using Newtonsoft.Json.Linq;
using Rallano.IDS.Interfaces;
using Rallano.IDS.SettingsManagement;

namespace Rallano.IDS.ConnectionManagement.OccupancyCounting
{
    public class OcsCameraConfig : CameraConfig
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
        			["category"] = new JValue("ocs"),
        			["loitering"] = new JValue(1),
        			["ooi"] = new JValue(CameraSettingsBase.ObjectTypeToStringForRedis(SettingsManager.GetOcsSettingByCamId(conf.CameraId).ObjectType)),
        			["active_area"] = new JValue(1),
        			["line_points"] = new JArray(GeneratePointArray(conf.LinePoints)),
        			["mask_points"] = new JArray(GeneratePointArray(conf.MaskPoints)),
        			["alert_schedule"] = new JValue("00:00-23:59")
                });
            }
            // Wrapped as [{ "list": [...] }], one object in a one-element array, even when the
            // list is empty.
            var JFinal = new JArray();
            JFinal.Add(new JObject() { ["list"] = JList });
            return JFinal;
        }
    }
}
