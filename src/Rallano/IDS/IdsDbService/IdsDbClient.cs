/*
 * Wraps a DetectionContext to store and read detections. The parameterless constructor builds its
 * own connection string for a local SQL Server, and the other constructor takes one from the
 * caller. Either way this client owns the context and must be disposed to release it.
 */
using Rallano.IDS.Interfaces;
using Rallano.IDS.Models.DbEntities;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Rallano.IDS.IdsDbService
{
    public class IdsDbClient : IDisposable, IDbClient
    {
        private DetectionContext _detectionContext;

        public IdsDbClient()
        {
            var connectionString = GenerateConnectionString();
            _detectionContext = new DetectionContext(connectionString);
        }

        public IdsDbClient(string connectionString)
        {
            _detectionContext = new DetectionContext(connectionString);
        }

        /// <summary>
        /// Saves at once, so every frame costs one SaveChanges round trip.
        /// </summary>
        public void AddFrame(Detection detection)
        {
            _detectionContext.Detections.Add(detection);
            _detectionContext.SaveChanges();
        }

        /// <summary>
        /// Loads the whole Detections table into memory on each call.
        /// </summary>
        public ICollection<Detection> Detections()
        {
            return _detectionContext.Detections.ToList();
        }

        public void Dispose()
        {
            _detectionContext.Dispose();
        }

        private string GenerateConnectionString()
        {
            // Targets the local default server instance and the Detection database, and signs in
            // with the current Windows identity.
            var connectionStringBuilder = new SqlConnectionStringBuilder()
            {
                DataSource = @".",
                InitialCatalog = "Detection",
                IntegratedSecurity = true
            };

            return connectionStringBuilder.ConnectionString;
        }
    }
}
