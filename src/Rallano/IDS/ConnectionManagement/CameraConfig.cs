using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rallano.IDS.Interfaces;

namespace Rallano.IDS.ConnectionManagement
{
    /// <summary>
    /// A camera list for Redis; each feature gives the JSON shape of its cameras.
    /// </summary>
    public abstract class CameraConfig : ICameraConfig
    {
        protected readonly List<CameraSetting> _cameraSettings = new List<CameraSetting>();

        public void AddToCameraSettings(CameraSetting setting)
        {
            _cameraSettings.Add(setting);
        }

        public string ConvertToString()
        {
            return GenerateConfigObject().ToString(Formatting.None);
        }

        /// <summary>
        /// The points as [x, y] pairs.
        /// </summary>
        protected JArray GeneratePointArray(List<Point> points)
        {
            return new JArray(points.Select(p => new JArray(p.X, p.Y)));
        }

        protected abstract JArray GenerateConfigObject();
    }
}
