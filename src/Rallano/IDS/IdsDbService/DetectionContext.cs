/*
 * Entity Framework context for detection data that exposes cameras, bounding boxes and detections;
 * the caller supplies the connection string or name handed to DbContext.
 */
using Rallano.IDS.Models.DbEntities;
using System.Data.Entity;

namespace Rallano.IDS.IdsDbService
{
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
