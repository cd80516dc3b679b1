/*
 * A tab view model for intrusion detection. It hands a new IntrusionDetectionService to its base
 * with the heat map turned off, and it overrides the base's factory hooks to build alarm view
 * models, metadata controls, configurable camera view models and the general settings view model
 * for each camera. Saving the general settings pushes every pending camera configuration to the
 * backend one at a time. The user is asked whether to go on after each one that fails.
 */
using System;
using Rallano.IDS.AlarmManagement.IntrusionDetection;
using Rallano.IDS.Controls.IntrusionDetection;
using Rallano.IDS.Controls.Shared;
using Rallano.IDS.ConnectionManagement.IntrusionDetection;
using Rallano.IDS.Models;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.SettingsManagement.IntrusionDetection;
using Rallano.IDS.ViewModels.IntrusionDetection;
using Rallano.IDS.ViewModels.Shared;
using System.Collections.Generic;
using System.Windows;
using Rallano.IDS.Models.DbEntities;
using IdsCameraConfig = Rallano.IDS.Models.DbEntities.IdsCameraConfig;
using Rallano.IDS.ViewModels.Bases;

namespace Rallano.IDS.AlarmControls.IntrusionDetection
{
    public class IntrusionDetectionViewModel : TabViewModelBase
    {
        /// <summary>
        /// The base keeps this service as _service. Several overrides cast it back to
        /// IntrusionDetectionService, so the type chosen here must match those casts.
        /// </summary>
        public IntrusionDetectionViewModel() : 
            base(new IntrusionDetectionService(), useHeatmap: false, CategoryEnum.IDS)
        {
            // A new Guid is made for each instance, so two tabs of this type never share an Id.
            Id = Guid.NewGuid();
            Name = "Intrusion Detection";
        }

        protected override void AddCameraSettings(CameraItem camera)
        {
            SettingsManager.AddIdsSettingsForCamera(camera);
        }

        protected override AlarmViewModelBase CreateAlarmViewModel(CameraItem camera)
        {
            return new AlarmIdsViewModel(camera);
        }

        protected override CameraMetadataInfoControl CreateCameraMetadataInfoControl(ConfigurableCameraViewModelBase configurableCamera)
        {
            // Passes false to the control's constructor, where the occupancy tab passes true, and
            // sets no alert threshold.
            return new CameraMetadataInfoControl(false)
            {
                CameraName = configurableCamera.Camera.Name,
                CameraId = configurableCamera.Camera.Uid,
                NewAlertsCount = 0
            };
        }

        protected override ConfigurableCameraViewModelBase CreateConfigurableCameraViewModel(CameraItem camera, VideoOS.Platform.Item sdkCameraItem)
        {
            // The category is written onto the camera object that was passed in, so the caller's
            // instance changes too.
            camera.Category = "ids";
            // IsActive is read from IdsSettings by camera.Id. RTSP is marked unavailable for every
            // camera built here.
            return new ConfigurableIdsCameraVM(camera, (IntrusionDetectionService)_service)
            {
                IsActive = SettingsManager.IdsSettings[camera.Id].IsActive,
                IsRtspAvailable = false,
                SdkCameraItem = sdkCameraItem
            };
        }

        protected override GeneralSettingsViewModelBase CreateGeneralSettingsViewModel()
        {
            var idsRedisConnection = new IdsRedisConnection();
            IntrusionDetectionGeneralSettings generalSettings = SettingsManager.IdsGeneralSettings;
            // The Redis and web service connection view models and the general settings view model
            // all share the same generalSettings instance, so edits in one show in the others.
            RedisServerConnectionViewModel redisSerConVm = new (idsRedisConnection, generalSettings);
            WebServiceServerConnectionViewModel webserSerConVm = new (generalSettings);
            IdsGeneralSettingsViewModel idsGeneralSettingsViewModel = new (redisSerConVm, webserSerConVm, generalSettings);
            // Subscribing here runs the backend upload on each save raised by this settings view
            // model.
            idsGeneralSettingsViewModel.SettingsSaved += OnIdsGeneralSettingsSaved;

            return idsGeneralSettingsViewModel;
        }

        public override int RemoveCameraConfigFromDatabase(string cameraId)
        {
            return _service.RemoveCameraConfigFromDatabase(cameraId);
        }

        /// <summary>
        /// Processes the list from GetCamerasToUpdate in order. For example, with three cameras
        /// where the second fails and the user answers No, only the first has been sent and the
        /// third is never tried.
        /// </summary>
        private void OnIdsGeneralSettingsSaved(object sender, EventArgs e)
        {
            var idsService = (IntrusionDetectionService)_service;
            List<IdsCameraConfig> camerasToUpdate = idsService.GetCamerasToUpdate();
            foreach (IdsCameraConfig idsCameraConfig in camerasToUpdate)
            {
                var camerAdded = idsService.SendCameraToBanckend(idsCameraConfig);

                if (camerAdded != null)
                {
                    // A non-null result means the backend accepted the camera. Its Payload is
                    // stored as the camera's backend id before the configuration is sent.
                    idsService.UpdateBackendCameraId(idsCameraConfig, camerAdded.Payload);
                    idsService.SendCameraConfigToBanckend(idsCameraConfig);
                    continue;
                }

                var ask = MessageBox.Show(
                    "Unable to send the camera and configurations to the server, " +
                    "the camera already exists or the connection is lost, " +
                    "try next?",
                    "Are you sure?",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                // Any answer other than Yes, including closing the dialog, stops the loop and
                // skips the remaining cameras.
                if (ask != MessageBoxResult.Yes)
                {
                    break;
                }
            }
        }
    }
}
