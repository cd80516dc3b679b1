/*
 * Stores per-camera IDS and OCS settings through a single data context that the client creates and
 * owns. Save methods upsert by CameraId. Get methods return the first match or null. Remove
 * methods return -1 when nothing matches. Dispose releases the context, after which queryables
 * handed out earlier can no longer run.
 */
using Rallano.IDS.Models.DbEntities;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace Rallano.IDS.IdsDbService
{
    public class DbClient : IDisposable
    {
        /// <summary>
        /// Shared by every method, so rows loaded by one call stay tracked for later calls until
        /// Dispose.
        /// </summary>
        CameraConfigContext _configContext;
        public DbClient()
        {
            // Connects to the default local SQL Server instance using Windows authentication,
            // against the fixed "Rallano-IDS" database.
            var connectionString = GenerateConnectionString();
            _configContext = new CameraConfigContext(connectionString);
        }

        /// <summary>
        /// On an existing row only IsActive is copied, and any other values in config are ignored.
        /// A new camera inserts the whole config object.
        /// </summary>
        public void SaveIdsCameraIsActiveConfig(IdsCameraConfig config)
        {
            var cameraConfig = _configContext.IdsCameraConfigs.FirstOrDefault(p => p.CameraId == config.CameraId);
            if (cameraConfig != null)
            {
                cameraConfig.IsActive = config.IsActive;
            }
            else
            {
                _configContext.IdsCameraConfigs.Add(config);
            }

            _configContext.SaveChanges();
        }

        /// <summary>
        /// Updates copy only IsActive, MaskPoints and ObjOfInterest, so BackendCameraId keeps its
        /// stored value. The return value is the count of rows SaveChanges wrote.
        /// </summary>
        public int SaveIdsConfig(IdsCameraConfig config)
        {
            var cameraConfig = _configContext.IdsCameraConfigs.FirstOrDefault(p => p.CameraId == config.CameraId);
            if (cameraConfig != null)
            {
                cameraConfig.IsActive = config.IsActive;
                cameraConfig.MaskPoints = config.MaskPoints;
                cameraConfig.ObjOfInterest = config.ObjOfInterest;
            }
            else
            {
                _configContext.IdsCameraConfigs.Add(config);
            }

            return _configContext.SaveChanges();
        }

        public void SaveOcsCameraIsActiveConfig(OcsCameraConfig config)
        {
            var cameraConfig = _configContext.OcsCameraConfigs.FirstOrDefault(p => p.CameraId == config.CameraId);
            if (cameraConfig != null)
            {
                cameraConfig.IsActive = config.IsActive;
            }
            else
            {
                _configContext.OcsCameraConfigs.Add(config);
            }

            _configContext.SaveChanges();
        }

        /// <summary>
        /// Same as SaveIdsConfig, but it also copies LinePoints.
        /// </summary>
        public int SaveOcsConfig(OcsCameraConfig config)
        {
            var cameraConfig = _configContext.OcsCameraConfigs.FirstOrDefault(p => p.CameraId == config.CameraId);
            if (cameraConfig != null)
            {
                cameraConfig.IsActive = config.IsActive;
                cameraConfig.LinePoints = config.LinePoints;
                cameraConfig.MaskPoints = config.MaskPoints;
                cameraConfig.ObjOfInterest = config.ObjOfInterest;
            }
            else
            {
                _configContext.OcsCameraConfigs.Add(config);
            }

            return _configContext.SaveChanges();
        }

        public IdsCameraConfig GetIdsConfigById(string cameraId)
        {
            return _configContext.IdsCameraConfigs.FirstOrDefault(p => p.CameraId == cameraId);
        }

        public OcsCameraConfig GetOcsConfigById(string cameraId)
        {
            return _configContext.OcsCameraConfigs.FirstOrDefault(p => p.CameraId == cameraId);
        }

        /// <summary>
        /// Returns the live set. The query runs only when enumerated, which must happen before
        /// Dispose.
        /// </summary>
        public IQueryable<IdsCameraConfig> GetIdsCameraConfigs()
        {
            return _configContext.IdsCameraConfigs;
        }

        public IQueryable<OcsCameraConfig> GetOcsCameraConfigs()
        {
            return _configContext.OcsCameraConfigs;
        }

        /// <summary>
        /// If several rows share a backend id, which one comes first is not defined because no
        /// order is applied.
        /// </summary>
        public IdsCameraConfig GetIdsConfigByBackendCameraId(string backendCameraId)
        {
            return _configContext.IdsCameraConfigs.FirstOrDefault(c => c.BackendCameraId == backendCameraId);
        }

        public OcsCameraConfig GetOcsConfigByBackendCameraId(string backendCameraId)
        {
            return _configContext.OcsCameraConfigs.FirstOrDefault(c => c.BackendCameraId == backendCameraId);
        }

        /// <summary>
        /// -1 tells "no such camera" apart from a save that wrote 0 rows.
        /// </summary>
        public int RemoveIdsCameraConfig(string cameraId)
        {
            var cameraConfig = _configContext.IdsCameraConfigs.FirstOrDefault(c => c.CameraId == cameraId);
            if (cameraConfig == null)
                return -1;

            _configContext.IdsCameraConfigs.Remove(cameraConfig);
            return _configContext.SaveChanges();
        }

        public int RemoveOcsCameraConfig(string cameraId)
        {
            var cameraConfig = _configContext.OcsCameraConfigs.FirstOrDefault(c => c.CameraId == cameraId);
            if (cameraConfig == null)
                return -1;

            _configContext.OcsCameraConfigs.Remove(cameraConfig);
            return _configContext.SaveChanges();
        }

        public void Dispose()
        {
            _configContext.Dispose();
        }

        private string GenerateConnectionString()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
            {
                DataSource = ".",
                InitialCatalog = "Rallano-IDS",
                IntegratedSecurity = true
            };

            return builder.ConnectionString;
        }
    }
}
