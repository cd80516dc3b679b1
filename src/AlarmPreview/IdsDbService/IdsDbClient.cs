/*
 * Stores and reads detections through a short-lived DetectionContext, opened for each call with
 * the connection string fixed at construction. Writing reuses an existing camera row with the same
 * name. Reading returns every stored detection as a list that is loaded before the context closes.
 */
namespace AlarmPreview.IdsDbService
{
    using AlarmPreview.Interfaces;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using NLog;
    using Rallano.IDS.Models.DbEntities;

    public class IdsDbClient : IDbClient
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private string _connectionString;

        public IdsDbClient()
        {
            // Falls back to the database named Detection on the local machine, using Windows
            // authentication.
            _connectionString = GenerateConnectionString();
        }

        public IdsDbClient(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Saving the detection also inserts its BBox. A camera already stored under the
        /// CameraSource's name is reused; otherwise CameraSource is inserted too.
        /// </summary>
        public void AddFrame(Detection detection)
        {
                using (var db = new DetectionContext(_connectionString))
                {
                    // CameraSource must be non-null, or this throws before anything is saved.
                    var cameraName = detection.CameraSource.CameraName;
                    // The lookup runs in the same context, so a camera found here is tracked as
                    // unchanged and Add leaves it alone. A camera that is not found stays
                    // untracked, and Add marks it as added along with the detection.
                    detection.CameraSource = db.Cameras.FirstOrDefault(c => c.CameraName == cameraName) ?? detection.CameraSource;
                    db.Detections.Add(detection);
                    db.SaveChanges();
                }
        }

        public ICollection<Detection> Detections()
        {
            using (var db = new DetectionContext(_connectionString))
            {
                // ToList runs the query while the context is still open. BBox and CameraSource are
                // not eagerly loaded into the returned list.
                return db.Detections.ToList();
            }
        }

        private string GenerateConnectionString()
        {
            var connectionStringBuilder = new SqlConnectionStringBuilder();
            // "." names the default SQL Server instance on the local machine.
            connectionStringBuilder.DataSource = ".";
            connectionStringBuilder.InitialCatalog = "Detection";
            connectionStringBuilder.IntegratedSecurity = true;
            return connectionStringBuilder.ConnectionString;
        }
    }
}
