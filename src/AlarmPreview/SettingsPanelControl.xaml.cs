/*
 * Backs a WPF settings form that binds to itself: each public property raises PropertyChanged when
 * its value changes, so the form's fields and the code stay in sync. The three ONVIF bridge values
 * arrive through the constructor and are written straight into backing fields before the
 * DataContext is set, so the first binding pass reads them. The password goes through the control
 * named _OnvifBridgeUserPassword, set in the constructor and read back in SaveSettingChanges.
 * Saving raises SettingUpdated so a listener can read the current property values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Rallano.IDS.Models;
using VideoOS.Platform;

namespace AlarmPreview
{
    public partial class SettingsPanelControl : UserControl, INotifyPropertyChanged
    {
        #region Properties

        public Dictionary<FQID, bool> EnabledCameras { get; set; }
        private ObservableCollection<CameraItem> Cameras;
        private bool _isRallanoIdsEnabled;
        public bool IsRallanoIdsEnabled
        {
            get
            {
                return _isRallanoIdsEnabled;
            }
            set
            {
                // The equality guard means assigning the same value raises no PropertyChanged, so
                // bindings are not refreshed needlessly; every setter below follows this pattern.
                if (_isRallanoIdsEnabled != value)
                {
                    _isRallanoIdsEnabled = value;
                    // The literal must match the property name exactly, or bound controls will not
                    // refresh.
                    NotifyPropertyChanged("IsRallanoIdsEnabled");
                }

            }
        }

        private bool _isGunDetectionEnabled = false;
        public bool IsGunDetectionEnabled
        {
            get { return _isGunDetectionEnabled; }
            set
            {
                if (_isGunDetectionEnabled != value)
                {
                    _isGunDetectionEnabled = value;
                    NotifyPropertyChanged("IsGunDetectionEnabled");
                }
            }
        }

        private string _apiUrl;
        private string _apiKey;
        private string _mediaFolderPath;
        private string _connectionString;
        private string _gunApiUrl;

        private string _onvifBridgeUserName;
        private string _onvifBridgeUserPassword;
        private string _onvifBridgeIp;

        public string ApiUrl
        {
            get { return _apiUrl; }
            set
            {
                if (_apiUrl != value)
                {
                    _apiUrl = value;
                    NotifyPropertyChanged("ApiUrl");
                }
            }
        }

        public string ApiKey
        {
            get { return _apiKey; }
            set
            {
                if (_apiKey != value)
                {
                    _apiKey = value;
                    NotifyPropertyChanged("ApiKey");
                }
            }
        }

        public string MediaFolderPath
        {
            get { return _mediaFolderPath; }
            set
            {
                if (_mediaFolderPath != value)
                {
                    _mediaFolderPath = value;
                    NotifyPropertyChanged("MediaFolderPath");
                }
            }
        }

        public string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                if (_connectionString != value)
                {
                    _connectionString = value;
                    NotifyPropertyChanged("ConnectionString");
                }
            }
        }

        public string GunApiUrl
        {
            get { return _gunApiUrl; }
            set
            {
                if (_gunApiUrl != value)
                {
                    _gunApiUrl = value;
                    NotifyPropertyChanged("GunApiUrl");
                }
            }
        }

        public string OnvifBridgeUserName
        {
            get { return _onvifBridgeUserName; }
            set
            {
                if (_onvifBridgeUserName != value)
                {
                    _onvifBridgeUserName = value;
                    NotifyPropertyChanged("OnvifBridgeUserName");
                }
            }
        }

        public string OnvifBridgeUserPassword
        {
            get { return _onvifBridgeUserPassword; }
            set
            {
                if (_onvifBridgeUserPassword != value)
                {
                    _onvifBridgeUserPassword = value;
                    NotifyPropertyChanged("OnvifBridgeUserPassword");
                }
            }
        }

        public string OnvifBridgeIp
        {
            get { return _onvifBridgeIp; }
            set
            {
                if (_onvifBridgeIp != value)
                {
                    _onvifBridgeIp = value;
                    NotifyPropertyChanged("OnvifBridgeIp");
                }
            }
        }

        #endregion

        public SettingsPanelControl(string onvifBridgeUserName, string onvifBridgeUserPassword, string onvifBridgeIp)
        {
            InitializeComponent();
            
            // Assigning the backing fields rather than the properties raises no PropertyChanged;
            // that is harmless here because DataContext is only set afterwards, when bindings read
            // all values fresh.
            _onvifBridgeUserName = onvifBridgeUserName;
            _onvifBridgeUserPassword = onvifBridgeUserPassword;
            _onvifBridgeIp = onvifBridgeIp;

            
            // The password is copied into the control by code rather than by binding, and
            // SaveSettingChanges reads it back the same way.
            _OnvifBridgeUserPassword.Password = _onvifBridgeUserPassword;

            // Must stay after the fields are filled, so the initial bindings see the constructor's
            // values instead of nulls.
            this.DataContext = this;
        }

        private void SaveSettingChanges(object sender, System.Windows.RoutedEventArgs e)
        {
            // An empty or missing password box keeps the earlier password: with "abc" stored and
            // the box cleared, the field stays "abc", so the form cannot clear it. Only a
            // non-empty entry replaces the value. The backing field is written directly, so no
            // PropertyChanged fires for OnvifBridgeUserPassword.
            _onvifBridgeUserPassword = string.IsNullOrEmpty(_OnvifBridgeUserPassword?.Password)
                ? _onvifBridgeUserPassword
                : _OnvifBridgeUserPassword.Password;
            // Listeners are expected to read the property values after this event; it carries no
            // data of its own.
            NotifySettingUpdated(EventArgs.Empty);
        }

        #region Events

        public event EventHandler SettingUpdated;
        /// <summary>
        /// Virtual so a derived control can change how or whether SettingUpdated is raised; with no
        /// subscribers the null-conditional call does nothing.
        /// </summary>
        protected virtual void NotifySettingUpdated(EventArgs e)
        {
            SettingUpdated?.Invoke(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no argument, CallerMemberName fills in the calling member's name; inside a property
        /// setter that is the property name.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName]string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
