/*
 * Contract for storing detections one at a time and reading back a collection of them.
 */
using System.Collections.Generic;
using Rallano.IDS.Models.DbEntities;

namespace Rallano.IDS.Interfaces
{
    public interface IDbClient
    {
        void AddFrame(Detection detection);
        ICollection<Detection> Detections();
    }
}
