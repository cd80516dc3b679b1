/*
 * Subscribes the socket client to occupancy alarms and to one heat-map event per camera, and
 * re-raises each as a .NET event. Alarm payloads are deserialized to OcsAlarmData and passed
 * through as the sender. Heat-map payloads are reduced to a HeatMapData DTO before HeatMapReceived
 * fires.
 */
using Newtonsoft.Json;
using Rallano.IDS.ConnectionManagement.Socket;
using Rallano.IDS.Models.DTOs.OccupancyCounting;
using Rallano.IDS.Models.DTOs.Socket.OccupancyCounting;
using Rallano.IDS.SettingsManagement;
using System;
using System.Windows;

namespace Rallano.IDS.ConnectionManagement.OccupancyCounting
{
    public class OcsSocketClient : SocketConnection
    {
        public event EventHandler AlarmRaised;
        public event EventHandler HeatMapReceived;
        public OcsSocketClient() : base(SettingsManager.OcsGeneralSettings)
        {

        }

        protected override void InitConnections()
        {
            _client.On("ocs:alarm", (Data) =>
            {
                if (Data != null && Data.Length != 0 && Data[0] != null)
                {
                    var alarm = JsonConvert.DeserializeObject<OcsAlarmData>(Data[0].ToString());
                    AlarmRaised?.Invoke(alarm, EventArgs.Empty);
                }
                else
                {
                    MessageBox.Show("\"ocs:alarm\" raised with empty Data", "Service Error");
                }
            });

            // The camera list is read each time a new client is built, so heat-map handlers cover
            // the cameras known at that moment.
            var dItems = new AlarmManagement.SdkUtils().CameraList();
            foreach (var dItem in dItems)
            {
                // The event name is "heatmap:" followed by the camera's ObjectId, giving one
                // handler per camera.
                _client.On("heatmap:" + dItem.FQID.ObjectId, (Data) =>
                {
                    if (Data != null && Data.Length != 0 && Data[0] != null)
                    {
                        var alarm = JsonConvert.DeserializeObject<OcsHeatMapData>(Data[0].ToString());
                        // Only the base64 image and the camera id are copied into the DTO that
                        // becomes the event sender.
                        var dto = new HeatMapData();
                        dto.HeatMapBase64String = alarm.HeatMapBase64String;
                        dto.CameraId = alarm.CameraId;
                        HeatMapReceived?.Invoke(dto, EventArgs.Empty);
                    }
                    else
                    {
                        MessageBox.Show("\"heatmap\" received with empty Data", "Service Error");
                    }
                });
            }
        }
    }
}
