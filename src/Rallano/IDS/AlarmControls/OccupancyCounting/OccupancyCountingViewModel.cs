/*
 * A tab view model for occupancy counting, with the heat map turned on and an
 * OccupancyCountingService as its service. Like the intrusion tab, it overrides the base's factory
 * hooks to build per-camera alarm view models, metadata controls and configurable camera view
 * models. On a general settings save it uploads each pending camera and its configuration, asking
 * the user after each failure. It also listens for heat maps from the service, decodes them, and
 * hands them to the live view control of the matching camera on the UI thread.
 */
using Rallano.IDS.AlarmManagement.OccupancyCounting;
using Rallano.IDS.Controls.OccupancyCounting;
using Rallano.IDS.Controls.Shared;
using Rallano.IDS.ConnectionManagement.OccupancyCounting;
using Rallano.IDS.Models;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.SettingsManagement.OccupancyCounting;
using Rallano.IDS.ViewModels.OccupancyCounting;
using Rallano.IDS.ViewModels.Shared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Rallano.IDS.Models.DbEntities;
using OcsCameraConfig = Rallano.IDS.Models.DbEntities.OcsCameraConfig;
using Rallano.IDS.ViewModels.Bases;

namespace Rallano.IDS.AlarmControls.OccupancyCounting
{
    public class OccupancyCountingViewModel : TabViewModelBase
    {
        public OccupancyCountingViewModel()
            : base(new OccupancyCountingService(), useHeatmap: true, CategoryEnum.OCS)
        {
            Id = Guid.NewGuid();
            Name = "Occupancy Counting";
        }

        /// <summary>
        /// The handler is attached before base.InitService runs, so it is already in place while
        /// the base initialisation executes.
        /// </summary>
        public override void InitService()
        {
            ((OccupancyCountingService)_service).HeatMapReceived += OnHeatMapReceived;
            base.InitService();
        }

        protected override void AddCameraSettings(CameraItem camera)
        {
            SettingsManager.AddOcsSettingsForCamera(camera);
        }

        protected override AlarmViewModelBase CreateAlarmViewModel(CameraItem camera)
        {
            return new AlarmOcsViewModel(camera);
        }

        protected override CameraMetadataInfoControl CreateCameraMetadataInfoControl(ConfigurableCameraViewModelBase configurableCamera)
        {
            // Passes true to the control, unlike the intrusion tab. The threshold comes from the
            // application-wide OcsSettings.Default, so every camera gets the same value.
            return new CameraMetadataInfoControl(true)
            {
                CameraName = configurableCamera.Camera.Name,
                CameraId = configurableCamera.Camera.Uid,
                AlertThreshold = OcsSettings.Default.WarningThreshold,
                NewAlertsCount = 0
            };
        }

        protected override ConfigurableCameraViewModelBase CreateConfigurableCameraViewModel(CameraItem camera, VideoOS.Platform.Item sdkCameraItem)
        {
            // Sets the category on the caller's camera object itself before the view model is
            // built.
            camera.Category = "ocs";
            // IsActive is looked up in OcsSettings by camera.Id. RTSP is marked unavailable for
            // every camera built here.
            return new ConfigurableOcsCameraVM(camera, (OccupancyCountingService)_service)
            {
                IsActive = SettingsManager.OcsSettings[camera.Id].IsActive,
                IsRtspAvailable = false,
                SdkCameraItem = sdkCameraItem
            };
        }

        protected override GeneralSettingsViewModelBase CreateGeneralSettingsViewModel()
        {
            var ocsRedisConnection = new OcsRedisConnection();
            OccupancyCountingGeneralSettings ocsGeneralSettings = SettingsManager.OcsGeneralSettings;
            // All three settings view models share the single ocsGeneralSettings instance.
            RedisServerConnectionViewModel redisSerConVm = new(ocsRedisConnection, ocsGeneralSettings);
            WebServiceServerConnectionViewModel webserSerConVm = new(ocsGeneralSettings);
            OcsGeneralSettingsViewModel ocsGeneralSettingsViewModel = new(redisSerConVm, webserSerConVm, ocsGeneralSettings);
            // Each save raised by this settings view model triggers the upload loop in
            // OnOcsGeneralSettingsSaved.
            ocsGeneralSettingsViewModel.SettingsSaved += OnOcsGeneralSettingsSaved;
       
            return ocsGeneralSettingsViewModel;
        }

        /// <summary>
        /// Walks the configs in list order. Each success stores the backend id and sends the
        /// configuration, while a failure asks whether to try the next camera.
        /// </summary>
        private void OnOcsGeneralSettingsSaved(object sender, EventArgs e)
        {
            var occupancyService = (OccupancyCountingService)_service;
            List<OcsCameraConfig> camerasToUpdate = occupancyService.GetCamerasToUpdate();
            foreach (OcsCameraConfig ocsCameraConfig in camerasToUpdate)
            {
                var camerAdded = occupancyService.SendCameraToBanckend(ocsCameraConfig);

                if (camerAdded != null)
                {
                    // camerAdded is already known to be non-null here, so the null-conditional
                    // always yields its Payload.
                    occupancyService.UpdateBackendCameraId(ocsCameraConfig, camerAdded?.Payload);
                    occupancyService.SendCameraConfigToBanckend(ocsCameraConfig);
                    continue;
                }

                var ask = MessageBox.Show(
                    "Unable to send the camera and configurations to the server, " +
                    "the camera already exists or the connection is lost, try next?",
                    "Are you sure?",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                // Only an explicit Yes continues. Any other answer breaks out and leaves the later
                // cameras unsent.
                if (ask != MessageBoxResult.Yes)
                {
                    break;
                }
            }

        }

        /// <summary>
        /// Delegates to the shared service and returns its integer result unchanged.
        /// </summary>
        public override int RemoveCameraConfigFromDatabase(string cameraId)
        {
            return _service.RemoveCameraConfigFromDatabase(cameraId);
        }

        /// <summary>
        /// The heat map arrives as the sender argument, not in the EventArgs. Any other sender type
        /// is ignored.
        /// </summary>
        private void OnHeatMapReceived(object sender, EventArgs e)
        {
            if (sender is Models.DTOs.OccupancyCounting.HeatMapData heatMapData)
            {
                // Matches on the camera's object id as a string; a heat map of a camera with no
                // live view here is ignored.
                var camera = _cameraItemsList.FirstOrDefault(c => c.FQID.ObjectId.ToString() == heatMapData.CameraId);
                // FirstOrDefault gives null when no camera matches, and the null check then
                // returns early.
                var cameraFqid = camera?.FQID;
                // A matching camera with no live view control registered is skipped as well, so
                // the dictionary indexer below only runs for a key known to exist.
                if (cameraFqid == null || !_liveViewControlsDictionary.ContainsKey(cameraFqid)) return;

                // The live view control is a UI object, so the update is marshalled onto the
                // dispatcher thread. Invoke blocks the caller until it completes.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Convert.FromBase64String turns text into raw bytes, for example "AQID"
                    // becomes 1, 2, 3. It throws FormatException if the string is not valid
                    // base64.
                    _liveViewControlsDictionary[cameraFqid].HeatMap = Convert.FromBase64String(heatMapData.HeatMapBase64String);
                });
            }
        }
    }
}
