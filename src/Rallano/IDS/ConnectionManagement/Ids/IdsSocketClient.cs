/*
 * Listens on the socket client for "ids:alarm" events and turns the first payload element into an
 * IdsAlarmData, which is passed to AlarmRaised subscribers as the sender. The base class calls
 * InitConnections on each new client before it connects, so this handler is in place before any
 * event can arrive.
 */
using Newtonsoft.Json;
using Rallano.IDS.ConnectionManagement.Socket;
using Rallano.IDS.Models.DTOs.Socket.IntrusionDetection;
using Rallano.IDS.SettingsManagement;
using System;
using System.Windows;

namespace Rallano.IDS.ConnectionManagement.Ids
{
    public class IdsSocketClient : SocketConnection
    {
        public event EventHandler AlarmRaised;

        public IdsSocketClient() : base(SettingsManager.IdsGeneralSettings)
        {

        }

        protected override void InitConnections()
        {
            _client.On("ids:alarm", (Data) =>
            {
                if (Data != null && Data.Length != 0 && Data[0] != null)
                {
                    var alarm = JsonConvert.DeserializeObject<IdsAlarmData>(Data[0].ToString());
                    AlarmRaised?.Invoke(alarm, EventArgs.Empty);
                }
                else
                {
                    // An empty or null payload raises no event; it shows a blocking message box
                    // instead.
                    MessageBox.Show("\"ids:alarm\" raised with empty Data", "Service Error");
                }
            });
        }
    }
}
