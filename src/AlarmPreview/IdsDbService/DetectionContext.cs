/*
 * Entity Framework context exposing the camera, bounding box and detection tables; IdsDbClient
 * opens one per call with its connection string.
 */
namespace AlarmPreview.IdsDbService
{
    using Rallano.IDS.Models.DbEntities;
    using System.Data.Entity;

    public class DetectionContext : DbContext
    {
        public DetectionContext(string connectionString) : base(connectionString)
        {
        }

        public DbSet<Camera> Cameras { get; set; }
        public DbSet<BoundingBox> BoundingBoxes { get; set; }
        public DbSet<Detection> Detections { get; set; }
    }
}
