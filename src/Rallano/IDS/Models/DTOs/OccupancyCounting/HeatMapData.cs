namespace Rallano.IDS.Models.DTOs.OccupancyCounting
{
    /// <summary>
    /// A camera's heat map as the tab shows it.
    /// </summary>
    public class HeatMapData
    {
        public string CameraId { get; set; }
        public string HeatMapBase64String { get; set; }
    }
}
