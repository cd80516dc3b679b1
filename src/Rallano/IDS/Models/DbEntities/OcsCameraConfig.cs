namespace Rallano.IDS.Models.DbEntities
{
    /// <summary>
    /// Stored occupancy counting config of one camera, with its counting line; its own table.
    /// </summary>
    public class OcsCameraConfig
    {
        public int Id { get; set; }
        public string CameraId { get; set; }
        public bool IsActive { get; set; }
        public string ObjOfInterest { get; set; }
        public string MaskPoints { get; set; }
        public string LinePoints { get; set; }
        public string BackendCameraId { get; set; }
        public string BindingId { get; set; }
    }
}
