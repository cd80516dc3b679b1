/*
 * Static registry of settings, with one general settings object per feature and one dictionary per
 * feature that maps a camera's FQID to its settings. The Add methods create an entry only once per
 * camera, and building an entry reads the database. The lookup methods then find entries by view
 * model or by ObjectId string.
 */
using Rallano.IDS.Common;
using Rallano.IDS.Controls.IntrusionDetection;
using Rallano.IDS.Controls.OccupancyCounting;
using Rallano.IDS.Controls.Shared;
using Rallano.IDS.IdsDbService;
using Rallano.IDS.Models;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.SettingsManagement.IntrusionDetection;
using Rallano.IDS.SettingsManagement.OccupancyCounting;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using VideoOS.Platform;

namespace Rallano.IDS.SettingsManagement
{
    public static class SettingsManager
    {

        public static int CanvasWidth = 450;
        public static int CanvasHeight = 250;
        public static ConfigurationFileReader Configuration { get; private set; }

		//instances of GeneralSettings
		public static IntrusionDetectionGeneralSettings IdsGeneralSettings = new IntrusionDetectionGeneralSettings();
        public static Dictionary<FQID, IntrusionDetectionSettings> IdsSettings = new Dictionary<FQID, IntrusionDetectionSettings>();
        public static OccupancyCountingGeneralSettings OcsGeneralSettings = new OccupancyCountingGeneralSettings();
        public static Dictionary<FQID, OccupancyCountingSettings> OcsSettings = new Dictionary<FQID, OccupancyCountingSettings>();

        /// <summary>
        /// Field initializers run before this body, so both general settings objects already hold
        /// values from their application settings when the configuration file is loaded.
        /// </summary>
        static SettingsManager()
        {
            Configuration = new ConfigurationFileReader().Load("Rallano.IDS.dll.config");
        }

        public static CameraSettingsBase GetCameraSettingsByVM(ConfigurableCameraViewModelBase vm)
        {
            // The indexer throws KeyNotFoundException when the camera was never added, so the
            // matching Add method must run first. Other view model types give null.
            if (vm is ConfigurableIdsCameraVM configurableIdsCameraVM)
                return IdsSettings[configurableIdsCameraVM.Camera.Id];
            if (vm is ConfigurableOcsCameraVM configurableOcsCameraVM)
                return OcsSettings[configurableOcsCameraVM.Camera.Id];
            return null;
        }

		public static void AddIdsSettingsForCamera(CameraItem camera)
		{
			// Repeated calls for the same camera keep the first instance and skip the database
			// read.
			if(!IdsSettings.ContainsKey(camera.Id))
				IdsSettings[camera.Id] = new IntrusionDetectionSettings(camera);
		}

		/// <summary>
		/// get camera settings based on camera id
		/// </summary>
		/// <param name="camId"></param>
		/// <returns></returns>
		public static IntrusionDetectionSettings GetIdsSettingByCamId(string camId)
		{
			// A linear scan that compares ObjectId strings. With no match, FirstOrDefault gives a
			// default pair whose Value is null.
			return IdsSettings.FirstOrDefault(s => s.Key.ObjectId.ToString() == camId).Value;
		}

        public static void AddOcsSettingsForCamera(CameraItem camera)
        {
            if (!OcsSettings.ContainsKey(camera.Id))
                OcsSettings[camera.Id] = new OccupancyCountingSettings(camera);
        }

		/// <summary>
		/// get camera settings based on camera id
		/// </summary>
		/// <param name="camId"></param>
		/// <returns></returns>
		public static OccupancyCountingSettings GetOcsSettingByCamId(string camId)
		{
			return OcsSettings.FirstOrDefault(s => s.Key.ObjectId.ToString() == camId).Value;
		}
	}
}
