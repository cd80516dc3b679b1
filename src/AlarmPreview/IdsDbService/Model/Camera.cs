/*
 * Stored camera row; AddFrame matches existing cameras by CameraName.
 */
namespace Rallano.IDS.Models.DbEntities
{
    public class Camera
    {
        public int CameraId { get; set; }
        public string CameraName { get; set; }
    }
}
