/*
 * Edits the occupancy-counting server connections and the three counting thresholds. The
 * constructor loads every value from OcsSettings.Default. The thresholds are exposed as properties
 * that notify on change. SaveSettings writes the server configs and thresholds to the
 * OccupancyCountingGeneralSettings, saves them, and raises the saved notification. No ordering
 * between MaxThreshold, WarningThreshold and StartingPoint is enforced here.
 */
using Rallano.IDS.SettingsManagement.OccupancyCounting;
using Rallano.IDS.ViewModels.Bases;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Rallano.IDS.Common;

namespace Rallano.IDS.ViewModels.OccupancyCounting
{
    public class OcsGeneralSettingsViewModel : GeneralSettingsViewModelBase
    {
        private int _maxThreshold;
        private int _warningThreshold;
        private int _startingPoint;

        /// <summary>
        /// Each threshold setter raises PropertyChanged only when the value actually changes, so
        /// assigning the current value triggers no update.
        /// </summary>
        public int MaxThreshold
        {
            get => _maxThreshold;
            set
            {
                if (value != _maxThreshold)
                {
                    _maxThreshold = value;
                    OnPropertyChanged();
                }
            }
        }
        public int WarningThreshold
        {
            get => _warningThreshold;
            set
            {
                if (value != _warningThreshold)
                {
                    _warningThreshold = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Same notify-on-change setter as the two thresholds above.
        /// </summary>
        public int StartingPoint
        {
            get => _startingPoint;
            set
            {
                if (value != _startingPoint)
                {
                    _startingPoint = value;
                    OnPropertyChanged();
                }
            }
        }

        public OcsGeneralSettingsViewModel(ServerConnectionViewModelBase redisServerConnectionViewModel,
                                          ServerConnectionViewModelBase webServiceServerConnectionViewModel,
                                          OccupancyCountingGeneralSettings generalSettings) : 
                    base(redisServerConnectionViewModel, 
                         webServiceServerConnectionViewModel,
                         generalSettings)
        {
            _windowHeight = 445;
            SetDefaultState();            
        }


        public override void SetDefaultState()
        {
            // The thresholds are assigned through their properties so that bound views are
            // notified. The server fields are set directly on the connection view models.
            MaxThreshold = OcsSettings.Default.MaxThreshold;
            WarningThreshold = OcsSettings.Default.WarningThreshold;
            StartingPoint = OcsSettings.Default.StartingPoint;

            _redisServerConnectionViewModel.ServerHost = OcsSettings.Default.RedisHost;
            _redisServerConnectionViewModel.ServerPort = OcsSettings.Default.RedisPort;
            _webServiceServerConnectionViewModel.ServerHost = OcsSettings.Default.WebServiceHost;
            _webServiceServerConnectionViewModel.ServerPort = OcsSettings.Default.WebServicePort;
        }

        public override void SaveSettings()
        {
            _generalSettings.SetServerConfigs(_redisServerConnectionViewModel.ServerType, 
                                              _redisServerConnectionViewModel.ServerHost, 
                                              _redisServerConnectionViewModel.ServerPort);

            _generalSettings.SetServerConfigs(_webServiceServerConnectionViewModel.ServerType,
                                              _webServiceServerConnectionViewModel.ServerHost,
                                              _webServiceServerConnectionViewModel.ServerPort);

            ((OccupancyCountingGeneralSettings)_generalSettings).MaxThreshold = MaxThreshold;
            ((OccupancyCountingGeneralSettings)_generalSettings).WarningThreshold = WarningThreshold;
            ((OccupancyCountingGeneralSettings)_generalSettings).StartingPoint = StartingPoint;

            // Saving comes before the notification, so listeners see the stored values.
            _generalSettings.SaveChanges();
            OnSettingsSaved(this, EventArgs.Empty);
        }
    }
}
