/*
 * Entity Framework context over the camera configuration tables, with one set for occupancy
 * counting configs and one for intrusion detection configs.
 */
using Rallano.IDS.Models.DbEntities;
using System.Data.Entity;

namespace Rallano.IDS.IdsDbService
{
    public class CameraConfigContext : DbContext
    {
        public CameraConfigContext(string connectionString) : base(connectionString)
        {
        }

        public DbSet<OcsCameraConfig> OcsCameraConfigs { get; set; }
        public DbSet<IdsCameraConfig> IdsCameraConfigs { get; set; }
    }
}
