namespace Rallano.IDS.Models.DbEntities
{
    /// <summary>
    /// Stored intrusion detection config of one camera; CameraId is the VMS object id, the points
    /// are JSON.
    /// </summary>
    public class IdsCameraConfig
    {
        public int Id { get; set; }
        public string CameraId { get; set; }
        public bool IsActive { get; set; }
        public string ObjOfInterest { get; set; }
        public string MaskPoints { get; set; }
        public string BackendCameraId { get; set; }
        public string BindingId { get; set; }
    }
}
