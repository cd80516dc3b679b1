namespace Rallano.IDS.Models
{
    using System.Runtime.CompilerServices;
    using VideoOS.Platform;

    /// <summary>
    /// A camera the operator can choose, with its platform FQID and check state.
    /// </summary>
    public class CameraItem
    {
        public FQID Id { get; set; }
        public string Name { get; set; }
        public bool IsChecked { get; set; }
        public string Uid { get; set; }
        public string Category { get; set; }
        public string BackendCameraId { get; set; }
        public string BindingId { get; set; }

        /// <summary>
        /// The camera's stream on the ONVIF bridge, as the analytics service reads it.
        /// </summary>
        public string RtspSource =>
            $"rtsp://{GlobalSettings.Default.OnvifBridgeUserName}:{GlobalSettings.Default.OnvifBridgeUserPassword}@{GlobalSettings.Default.OnvifBridgeIp}:554/live/{Id.ObjectId}";
    }
}
