/*
 * Shared values: plugin folder paths, the event type names, and the backend's relative API routes.
 */
using System.IO;
using System.Reflection;

namespace Rallano.IDS.Common
{
    public class Constants
    {
        /// <summary>
        /// Folder of the running assembly, computed once when the type is first used.
        /// </summary>
        public static readonly string PluginPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;

        public static readonly string ResourcePath = Path.Combine(PluginPath, "Resources");

        public static readonly string IdsEventType = "Rallano IDS event";

        public static readonly string OcsEventType = "Rallano OCS event";

        /// <summary>
        /// Relative routes with no leading slash. These are plain static fields, so any code can
        /// reassign them.
        /// </summary>
        public class BackendActions
        {
            public static string Camera = "api/v1/camera";

            public static string Ping = "api/v1/ping";

            public static string AdminLogin = "api/v1/admin/login";

            public static string UserLogin = "api/v1/user/login";
        }
    }
}
