using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Rallano.IDS.Common;
using Rallano.IDS.SettingsManagement;

namespace Rallano.IDS.ViewModels.Bases
{
    /// <summary>
    /// One server box of the general settings window: host, port, and a connection test whose
    /// outcome shows in TestResult.
    /// </summary>
    public abstract class ServerConnectionViewModelBase : INotifyPropertyChanged
    {
        private string _serverHost;
        private int _serverPort;
        private string _testResult;
        private RelayCommand _testConnectionCommand;

        protected ServerConnectionViewModelBase(GeneralSettingsBase.ServerType serverType)
        {
            ServerType = serverType;
        }

        public GeneralSettingsBase.ServerType ServerType { get; }

        /// <summary>
        /// Raised once a host is given, so the test button can be enabled.
        /// </summary>
        public event EventHandler MakeVisibleTestButton;

        public string ServerHost
        {
            get => _serverHost;
            set
            {
                if (value == _serverHost) return;
                _serverHost = value;
                OnPropertyChanged();
                if (!string.IsNullOrEmpty(value)) MakeVisibleTestButton?.Invoke(this, EventArgs.Empty);
            }
        }

        public int ServerPort
        {
            get => _serverPort;
            set
            {
                if (value == _serverPort) return;
                _serverPort = value;
                OnPropertyChanged();
            }
        }

        public string TestResult
        {
            get => _testResult;
            protected set
            {
                _testResult = value;
                OnPropertyChanged();
            }
        }

        public RelayCommand TestConnectionCommand =>
            _testConnectionCommand ?? (_testConnectionCommand = new RelayCommand(obj => TestConnection()));

        /// <summary>
        /// Tests the host and port as typed; the outcome arrives later in TestResult.
        /// </summary>
        public abstract void TestConnection();

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
