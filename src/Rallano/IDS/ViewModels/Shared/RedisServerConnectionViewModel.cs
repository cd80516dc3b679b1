using System;
using Rallano.IDS.ConnectionManagement.Redis;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.ViewModels.Bases;

namespace Rallano.IDS.ViewModels.Shared
{
    /// <summary>
    /// The Redis box: its test connects the tab's Redis connection to the host and port typed.
    /// </summary>
    public class RedisServerConnectionViewModel : ServerConnectionViewModelBase
    {
        private readonly RedisConnection _redisConnection;
        private readonly GeneralSettingsBase _generalSettings;

        public RedisServerConnectionViewModel(RedisConnection redisConnection, GeneralSettingsBase generalSettings)
            : base(GeneralSettingsBase.ServerType.Redis)
        {
            _redisConnection = redisConnection;
            _generalSettings = generalSettings;
            _redisConnection.Connected += (sender, e) => TestResult = "Connected";
            _redisConnection.ErrorOccured += (sender, e) => TestResult = (sender as Exception)?.Message;
        }

        public override void TestConnection()
        {
            TestResult = "Testing...";
            // The connection reads its host and port from the settings held in memory; nothing is
            // stored until the window is saved.
            _generalSettings.SetServerConfigs(ServerType, ServerHost, ServerPort);
            _redisConnection.TestConnection();
        }
    }
}
