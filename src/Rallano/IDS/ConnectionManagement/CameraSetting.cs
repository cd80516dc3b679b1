using System.Collections.Generic;

namespace Rallano.IDS.ConnectionManagement
{
    /// <summary>
    /// One camera of the list that the analytics service reads from Redis.
    /// </summary>
    public class CameraSetting
    {
        public int BuildingId { get; set; }
        public string CameraName { get; set; }
        public string CameraId { get; set; }
        public string CameraURL { get; set; }
        public List<Point> MaskPoints { get; } = new List<Point>();
        public List<Point> LinePoints { get; } = new List<Point>();
    }
}
