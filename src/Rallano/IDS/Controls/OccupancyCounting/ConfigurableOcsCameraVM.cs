/*
 * Links one camera tile to the occupancy counting backend. Adding a camera and pushing its config
 * build an OcsCameraConfig from the tile's camera and pass it to the tab's
 * OccupancyCountingService. Removal sends an HTTP DELETE directly to the backend host set in
 * OcsSettings. Storing ids first finds the camera's config row by its Uid.
 */
using System.Linq;
using System.Net.Http;
using Rallano.IDS.AlarmManagement.OccupancyCounting;
using Rallano.IDS.Common;
using Rallano.IDS.ConnectionManagement.Http;
using Rallano.IDS.Controls.Shared;
using Rallano.IDS.Models;
using Rallano.IDS.Models.DbEntities;
using Rallano.IDS.Models.DTOs.Api;
using Rallano.IDS.Models.DTOs.Api.Payloads;

namespace Rallano.IDS.Controls.OccupancyCounting
{
    /// <summary>
    /// An occupancy counting camera tile; its backend calls go through the tab's service.
    /// </summary>
    public class ConfigurableOcsCameraVM : ConfigurableCameraViewModelBase
    {
        private readonly OccupancyCountingService _service;

        public ConfigurableOcsCameraVM(CameraItem camera, OccupancyCountingService service) : base(camera)
        {
            _service = service;
        }

        public override void RemoveCameraFromBackend()
        {
            var host = $"http://{OcsSettings.Default.WebServiceHost}:{OcsSettings.Default.WebServicePort}/";
            // The path joins the camera action and the backend camera id with a slash; whatever
            // comes back is ignored.
            new HttpConnection().Get<object>(HttpMethod.Delete, host, Constants.BackendActions.Camera + "/" + Camera.BackendCameraId);
        }

        public override ApiResponseModel<AddCameraPayload> SendCameraToBackend()
        {
            return _service.SendCameraToBanckend(Config());
        }

        /// <summary>
        /// Stores the ids in the camera's config row; a null payload clears them.
        /// </summary>
        public override void UpdateBackendCameraId(AddCameraPayload payload)
        {
            // Only rows that GetCamerasToUpdate returns are searched; a camera without one is left
            // unchanged.
            var config = _service.GetCamerasToUpdate().FirstOrDefault(c => c.CameraId == Camera.Uid);
            if (config != null) _service.UpdateBackendCameraId(config, payload ?? new AddCameraPayload());
        }

        public override void SendCameraConfigToBanckend()
        {
            _service.SendCameraConfigToBanckend(Config());
        }

        private OcsCameraConfig Config()
        {
            // Each call makes a new config holding just the camera, backend camera and binding
            // ids, with every other field at its default.
            return new OcsCameraConfig { CameraId = Camera.Uid, BackendCameraId = Camera.BackendCameraId, BindingId = Camera.BindingId };
        }
    }
}
