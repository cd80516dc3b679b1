/*
 * Stored box geometry. BoundingBoxId is the key under Entity Framework's Id naming convention.
 */
namespace Rallano.IDS.Models.DbEntities
{
    public class BoundingBox
    {
        public int BoundingBoxId { get; set; }
        public float Height { get; set; }
        public float Width { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
    }
}
