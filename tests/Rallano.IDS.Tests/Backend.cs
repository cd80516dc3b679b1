using System;
using System.Net.Http;
using System.Threading;

namespace Rallano.IDS.Tests
{
    /// <summary>
    /// The backend stand-in and Redis server the tests use, where the plug-in's default settings point.
    /// </summary>
    internal static class Backend
    {
        public const string Url = "http://127.0.0.1:8080/";
        public const string Closed = "http://127.0.0.1:1/";

        /// <summary>
        /// Makes the stand-in forget every token it issued, as a backend restart does.
        /// </summary>
        public static void RevokeTokens()
        {
            using (var client = new HttpClient())
                client.DeleteAsync(Url + "stand-in/tokens").Result.EnsureSuccessStatusCode();
        }

        public static bool WaitFor(Func<bool> condition)
        {
            return SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(15));
        }
    }
}
