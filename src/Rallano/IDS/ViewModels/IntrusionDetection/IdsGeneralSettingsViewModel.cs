/*
 * Lets the user edit the Redis and web-service host and port for intrusion detection. The
 * constructor fills both connection view models from IdsSettings.Default. SaveSettings writes them
 * back through the general settings object, saves it, then raises the saved notification.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Rallano.IDS.SettingsManagement.IntrusionDetection;
using Rallano.IDS.ViewModels.Bases;
using Rallano.IDS.Common;
using Rallano.IDS.SettingsManagement;

namespace Rallano.IDS.ViewModels.IntrusionDetection
{
    public class IdsGeneralSettingsViewModel : GeneralSettingsViewModelBase
    {
        public IdsGeneralSettingsViewModel(ServerConnectionViewModelBase redisServerConnectionViewModel,
                                          ServerConnectionViewModelBase webServiceServerConnectionViewModel,
                                          IntrusionDetectionGeneralSettings generalSettings) : 
                 base(redisServerConnectionViewModel, 
                      webServiceServerConnectionViewModel, 
                      generalSettings)
        {
            _windowHeight = 330;
            SetDefaultState();
        }


        /// <summary>
        /// Called from the constructor, so the connection fields show the stored values as soon as
        /// the view model exists.
        /// </summary>
        public override void SetDefaultState()
        {
            _redisServerConnectionViewModel.ServerHost = IdsSettings.Default.RedisHost;
            _redisServerConnectionViewModel.ServerPort = IdsSettings.Default.RedisPort;
            _webServiceServerConnectionViewModel.ServerHost = IdsSettings.Default.WebServiceHost;
            _webServiceServerConnectionViewModel.ServerPort = IdsSettings.Default.WebServicePort;
        }

        public override void SaveSettings()
        {
            // Both calls have the same shape. The ServerType passed with each host and port is
            // what tells the Redis server apart from the web-service server.
            _generalSettings.SetServerConfigs(_redisServerConnectionViewModel.ServerType, 
                                              _redisServerConnectionViewModel.ServerHost, 
                                              _redisServerConnectionViewModel.ServerPort);

            _generalSettings.SetServerConfigs(_webServiceServerConnectionViewModel.ServerType,
                                              _webServiceServerConnectionViewModel.ServerHost,
                                              _webServiceServerConnectionViewModel.ServerPort);
            // Changes are saved before the notification, so listeners reacting to it see the
            // persisted values.
            _generalSettings.SaveChanges();
            OnSettingsSaved(this, EventArgs.Empty);
        }
    }
}
