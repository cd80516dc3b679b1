using System;
using System.Net.Http;
using System.Threading.Tasks;
using Rallano.IDS.Common;
using Rallano.IDS.ConnectionManagement.Http;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.ViewModels.Bases;

namespace Rallano.IDS.ViewModels.Shared
{
    /// <summary>
    /// The analytics backend box: its test pings the backend at the host and port typed.
    /// </summary>
    public class WebServiceServerConnectionViewModel : ServerConnectionViewModelBase
    {
        private readonly GeneralSettingsBase _generalSettings;

        public WebServiceServerConnectionViewModel(GeneralSettingsBase generalSettings)
            : base(GeneralSettingsBase.ServerType.WebService)
        {
            _generalSettings = generalSettings;
        }

        public override void TestConnection()
        {
            TestResult = "Testing...";
            // Held in memory like the Redis box's values; nothing is stored until the window is saved.
            _generalSettings.SetServerConfigs(ServerType, ServerHost, ServerPort);
            var url = $"http://{_generalSettings.WebServiceHost}:{_generalSettings.WebServicePort}/";
            Task.Run(() =>
            {
                var connection = new HttpConnection();
                connection.OnFail += (sender, e) => TestResult = (sender as Exception)?.Message;
                if (connection.Get<object>(HttpMethod.Get, url, Constants.BackendActions.Ping) != null)
                    TestResult = "Connected";
            });
        }
    }
}
