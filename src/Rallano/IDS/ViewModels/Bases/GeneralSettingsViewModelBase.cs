using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Rallano.IDS.Controls.Shared;
using Rallano.IDS.SettingsManagement;

namespace Rallano.IDS.ViewModels.Bases
{
    /// <summary>
    /// The general settings window of a tab: its Redis and backend server boxes and the saved settings.
    /// </summary>
    public abstract class GeneralSettingsViewModelBase : INotifyPropertyChanged
    {
        protected readonly ServerConnectionViewModelBase _redisServerConnectionViewModel;
        protected readonly ServerConnectionViewModelBase _webServiceServerConnectionViewModel;
        protected readonly GeneralSettingsBase _generalSettings;
        protected double _windowHeight;

        protected GeneralSettingsViewModelBase(ServerConnectionViewModelBase redisServerConnectionViewModel,
                                               ServerConnectionViewModelBase webServiceServerConnectionViewModel,
                                               GeneralSettingsBase generalSettings)
        {
            _redisServerConnectionViewModel = redisServerConnectionViewModel;
            _webServiceServerConnectionViewModel = webServiceServerConnectionViewModel;
            _generalSettings = generalSettings;
        }

        public double WindowHeight => _windowHeight;

        public event EventHandler SettingsSaved;

        /// <summary>
        /// Loads the saved values into the window.
        /// </summary>
        public abstract void SetDefaultState();

        /// <summary>
        /// Stores the window's values, then raises SettingsSaved.
        /// </summary>
        public abstract void SaveSettings();

        protected void OnSettingsSaved(object sender, EventArgs e)
        {
            SettingsSaved?.Invoke(sender, e);
        }

        public object GetRedisServerConnectionControl()
        {
            return new ServerConnectionControl(_redisServerConnectionViewModel);
        }

        /// <summary>
        /// The box of the backend, whose host and port the socket connects to.
        /// </summary>
        public object GetSocketServerConnectionControl()
        {
            return new ServerConnectionControl(_webServiceServerConnectionViewModel);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
