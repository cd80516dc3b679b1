/*
 * Stored detection linking a file, a class label and a time to one box and one camera. The virtual
 * navigation properties allow Entity Framework lazy-loading proxies.
 */
namespace Rallano.IDS.Models.DbEntities
{
    using System;

    public class Detection
    {
        public int DetectionId { get; set; }
        public string FileName { get; set; }
        public string ClassName { get; set; }
        public DateTime Date { get; set; }
        public virtual BoundingBox BBox { get; set; }
        public virtual Camera CameraSource { get; set; }
    }
}
