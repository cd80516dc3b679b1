/*
 * Storage contract that saves one detection with its related rows and reads back all stored
 * detections.
 */
namespace AlarmPreview.Interfaces
{
    using Rallano.IDS.Models.DbEntities;
    using System.Collections;
    using System.Collections.Generic;

    public interface IDbClient
    {
        void AddFrame(Detection detection);
        ICollection<Detection> Detections();
    }
}
