/*
 * Logs in to a backend once for each pairing of user type and base URL, and shares the bearer
 * token with every instance in the process through a static dictionary guarded by locks. GetToken
 * reads that cache and otherwise calls Login. Login posts the configured user name and password as
 * JSON and reads payload.token from the reply. ResetToken removes the entry, so the next GetToken
 * logs in again.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Rallano.IDS.Common;
using Rallano.IDS.SettingsManagement;

namespace Rallano.IDS.ViewModels.Shared
{
    /// <summary>
    /// Bearer token of the admin or user account of one backend, from the login route with the
    /// credentials of the plug-in's .config. The token is kept for the process until ResetToken.
    /// </summary>
    public class AuthorizationManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Entries are keyed by Key, so an admin and a user of one backend each hold their own
        /// token, as does one user type on two base URLs.
        /// </summary>
        private static readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();

        private readonly UserTypeEnum _userType;
        private readonly string _baseUrl;

        public AuthorizationManager(UserTypeEnum userType, string baseUrl)
        {
            _userType = userType;
            _baseUrl = baseUrl;
        }

        private string Key => _userType + " " + _baseUrl;

        /// <summary>
        /// The kept token, else a new login's; empty when the login fails, and then nothing is kept.
        /// </summary>
        public string GetToken()
        {
            lock (Tokens)
            {
                if (Tokens.TryGetValue(Key, out var kept)) return kept;
            }

            var token = Login();
            if (!string.IsNullOrEmpty(token))
            {
                lock (Tokens) Tokens[Key] = token;
            }
            return token;
        }

        public void ResetToken()
        {
            lock (Tokens) Tokens.Remove(Key);
        }

        private string Login()
        {
            // Any user type other than Admin uses the user login route and the BackendUser and
            // BackendUserPassword settings.
            var isAdmin = _userType == UserTypeEnum.Admin;
            var action = isAdmin ? Constants.BackendActions.AdminLogin : Constants.BackendActions.UserLogin;
            var body = new
            {
                username = SettingsManager.Configuration.GetValueByKey(isAdmin ? "BackendAdminUser" : "BackendUser"),
                password = SettingsManager.Configuration.GetValueByKey(isAdmin ? "BackendAdminPassword" : "BackendUserPassword")
            };

            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                using (var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"))
                {
                    var response = client.PostAsync(_baseUrl + action, content).Result;
                    // A status outside 2xx throws here. That exception, a connection failure or
                    // the 10-second timeout all reach the catch, which gives an empty token.
                    response.EnsureSuccessStatusCode();
                    // A reply without payload or payload.token gives an empty string. A body that
                    // is not JSON throws in Parse and also ends in the catch.
                    return JObject.Parse(response.Content.ReadAsStringAsync().Result)["payload"]?["token"]?.ToString() ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                Logger.Info($"login failed, uri: {_baseUrl + action}, exception: {ex.Message}, InnerException: {ex.InnerException?.Message}");
                return string.Empty;
            }
        }
    }
}
