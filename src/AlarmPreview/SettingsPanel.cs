/*
 * A settings panel plugin that creates one SettingsPanelControl on first request and exposes its
 * values, falling back to defaults while no control exists. When the control raises
 * SettingUpdated, the bridge user name, password and IP are written to GlobalSettings and saved. A
 * confirmation box is then shown and the panel's own SettingUpdated event is raised for listeners.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Rallano.IDS;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace AlarmPreview
{
    /// <summary>
    /// Main class of options panel
    /// </summary>
    public class SettingsPanel : SettingsPanelPlugin
    {
        private SettingsPanelControl _settingsControl;
        public override System.Guid Id
        {
            // A fixed GUID, so the panel keeps the same identity on every run.
            get { return new System.Guid("F2F511B1-808D-47D7-98E0-C2580A32B01B"); }
        }
        public override string Title
        {
            get { return "Rallano-IDS";}
        }
        /// <summary>
        /// Until GenerateUserControl has run, each of these properties returns false, an empty
        /// string or a new empty map.
        /// </summary>
        public bool IsRallanoIdsEnabled => _settingsControl?.IsRallanoIdsEnabled ?? false;
        public string ApiUrl => _settingsControl?.ApiUrl ?? "";
        public string ApiKey => _settingsControl?.ApiKey ?? "";
        public string MediaFolderPath => _settingsControl?.MediaFolderPath ?? "";
        public string ConnectionString => _settingsControl?.ConnectionString ?? "";
        public Dictionary<FQID, bool> EnabledCameras => _settingsControl?.EnabledCameras ?? new Dictionary<FQID, bool>();
        
        public bool IsGunDetectionEnabled => _settingsControl?.IsGunDetectionEnabled ?? false;
        public string GunApiUrl => _settingsControl?.GunApiUrl ?? "";
        public event EventHandler SettingUpdated;
        
        public void SaveSettings(object sender, EventArgs e)
        {
            GlobalSettings.Default.OnvifBridgeUserName = _settingsControl.OnvifBridgeUserName;
            GlobalSettings.Default.OnvifBridgeUserPassword = _settingsControl.OnvifBridgeUserPassword;
            GlobalSettings.Default.OnvifBridgeIp = _settingsControl.OnvifBridgeIp;
            // SaveSettings persists only the three bridge fields; listeners read the other values
            // from the control through the properties above.
            GlobalSettings.Default.Save();

            MessageBox.Show("Configurations are updated.", "Rallano IDS", MessageBoxButton.OK,
                    MessageBoxImage.Information);

            NotifySettingUpdated(EventArgs.Empty);
        }

        protected virtual void NotifySettingUpdated(EventArgs e)
        {
            SettingUpdated?.Invoke(this, e);
        }

        public override void Close()
        {

        }

        public override void CloseUserControl()
        {

        }

        public override System.Windows.Controls.UserControl GenerateUserControl()
        {
            // The control is built once from the stored bridge settings and reused on later calls,
            // so SaveSettings is subscribed only once.
            if (_settingsControl == null)
            {
                _settingsControl = new SettingsPanelControl(GlobalSettings.Default.OnvifBridgeUserName, GlobalSettings.Default.OnvifBridgeUserPassword, GlobalSettings.Default.OnvifBridgeIp);
                _settingsControl.SettingUpdated += SaveSettings;
            }
                
            return _settingsControl;
        }

        public override void Init()
        {

        }

        public override bool TrySaveChanges(out string errorMessage)
        {
            // Always reports success with no error message; saving is done through SaveSettings
            // instead.
            errorMessage = string.Empty;
            return true;
        }
    }
}
