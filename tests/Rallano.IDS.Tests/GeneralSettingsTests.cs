using System.Collections.Generic;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.SettingsManagement.OccupancyCounting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rallano.IDS.Tests
{
    public class GeneralSettingsTests
    {
        [Fact]
        public void SaveChangesRaisesOnlyWhatChangedAndPersistsIt()
        {
            var settings = new OccupancyCountingGeneralSettings();
            var raised = new List<string>();
            settings.RedisConfigChanged += (s, e) => raised.Add("redis");
            settings.SocketConfigChanged += (s, e) => raised.Add("socket");
            settings.WebServiceConfigChanged += (s, e) => raised.Add("web");
            settings.ThresholdsChanged += (s, e) => raised.Add("thresholds");
            settings.SettingsChanged += (s, e) => raised.Add("settings");
            var port = settings.RedisPort;
            try
            {
                settings.SetServerConfigs(GeneralSettingsBase.ServerType.Redis, settings.RedisHost, port + 1);
                settings.SaveChanges();

                Assert.Equal(new[] { "redis", "settings" }, raised);
                Assert.Equal(port + 1, new OcsSettings().RedisPort);
            }
            finally
            {
                settings.SetServerConfigs(GeneralSettingsBase.ServerType.Redis, settings.RedisHost, port);
                settings.SaveChanges();
            }
        }
    }
}
