/*
 * Sends JSON and stream requests through HttpClient with a bearer token from AuthorizationManager,
 * retrying once with a fresh token when the server answers 401. Get, Post and GetStream each
 * obtain a token, then call a static worker that builds the request, blocks on the reply and
 * throws on a non-success status. The worker sets the status code through its out parameter even
 * when it throws, which is how the caller detects a 401. Outcomes go to OnSuccess, whose sender is
 * the result, and OnFail, whose sender is the exception; after a failure the return value is null.
 */
using NLog;
using Newtonsoft.Json;
using Rallano.IDS.ViewModels.Shared;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace Rallano.IDS.ConnectionManagement.Http
{
    public class HttpConnection
    {
        /// <summary>
        /// Raised only when the first attempt succeeds; a successful retry after a 401 returns its
        /// result without raising this event.
        /// </summary>
        public event EventHandler OnSuccess;
        /// <summary>
        /// Raised with the exception as sender when the first attempt fails with any status other
        /// than 401, or when the retry fails.
        /// </summary>
        public event EventHandler OnFail;
        private static readonly Logger _logger;

        static HttpConnection()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }

        public Stream GetStream(string uri, string action)
        {
            // Value is read at once, so this path always builds an AuthorizationManager and always
            // sends a token for the fixed Admin user type.
            var ah = new Lazy<AuthorizationManager>(() => new AuthorizationManager(UserTypeEnum.Admin, uri));

            var token = ah.Value.GetToken();

            Stream response = null;

            HttpStatusCode statusCode = HttpStatusCode.OK;

            try
            {
                // statusCode is set through the out parameter in the worker's finally block, so it
                // holds the server's status here even when the call throws.
                response = GetStream(uri, action, token, out statusCode);

                OnSuccess?.Invoke(response, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Only a real 401 reply leads to a retry; a timeout or connection error leaves
                // BadRequest and goes straight to OnFail. For example, an expired token gets a
                // 401, ResetToken drops it, GetToken obtains a new one and the request is sent
                // once more.
                if (statusCode == HttpStatusCode.Unauthorized)
                {
                    ah.Value.ResetToken();

                    token = ah.Value.GetToken();

                    try
                    {
                        // The retry discards its status, so a second 401 is not retried again and
                        // ends in OnFail.
                        response = GetStream(uri, action, token, out _);
                    }
                    catch (Exception b)
                    {
                        OnFail?.Invoke(b, EventArgs.Empty);
                    }
                }
                else
                {
                    OnFail?.Invoke(ex, EventArgs.Empty);
                }
            }

            return response;
        }

        public T Get<T>(HttpMethod method, string uri, string action, bool useAuthorization = true) where T : class
        {
            // When useAuthorization is false, the Lazy keeps the manager unbuilt unless a 401
            // forces the retry path.
            var ah = new Lazy<AuthorizationManager>(() => new AuthorizationManager(UserTypeEnum.Admin, uri));

            var token = string.Empty;

            T response = null;

            HttpStatusCode statusCode = HttpStatusCode.OK;

            if (useAuthorization)
            {
                token = ah.Value.GetToken();
            }

            try
            {
                response = GetT<T>(method, uri, action, token, out statusCode, useAuthorization);

                OnSuccess?.Invoke(response, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                if (statusCode == HttpStatusCode.Unauthorized)
                {
                    ah.Value.ResetToken();

                    token = ah.Value.GetToken();

                    try
                    {
                        response = GetT<T>(method, uri, action, token, out _, useAuthorization);
                    }
                    catch (Exception b)
                    {
                        OnFail?.Invoke(b, EventArgs.Empty);
                    }
                }
                else
                {
                    OnFail?.Invoke(ex, EventArgs.Empty);
                }
            }

            return response;
        }

        public T Post<T>(object body, string url, string action, HttpMethod method, bool useAuthorization = true, UserTypeEnum userType = UserTypeEnum.Admin) where T : class
        {
            // Unlike Get and GetStream, the caller chooses the user type that the token is
            // requested for.
            var ah = new Lazy<AuthorizationManager>(() => new AuthorizationManager(userType, url));

            var token = string.Empty;

            T response = null;

            HttpStatusCode statusCode = HttpStatusCode.OK;

            if (useAuthorization)
            {
                token = ah.Value.GetToken();
            }

            try
            {
                response = PostT<T>(body, url, action, token, method, out statusCode, useAuthorization);

                OnSuccess?.Invoke(response, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                if (statusCode == HttpStatusCode.Unauthorized)
                {
                    ah.Value.ResetToken();

                    token = ah.Value.GetToken();

                    try
                    {
                        response = PostT<T>(body, url, action, token, method, out _, useAuthorization);
                    }
                    catch (Exception b)
                    {
                        OnFail?.Invoke(b, EventArgs.Empty);
                    }
                }
                else
                {
                    OnFail?.Invoke(ex, EventArgs.Empty);
                }
            }

            return response;
        }

        private static T PostT<T>(object body, string url, string action, string token, HttpMethod method, out HttpStatusCode statusCode, bool useAuthorization) where T : class
        {
            var responseContent = string.Empty;
            // The action is appended with no separator, so a url of "base/" and an action of
            // "items" give "base/items"; the slash must already be in one of them.
            var uri = url + action;

            HttpResponseMessage response = null;

            try
            {
                using (var client = new HttpClient())
                {
                    // Each call creates and disposes its own client, with a 10 second limit on the
                    // whole request.
                    client.Timeout = TimeSpan.FromSeconds(10);
                    using (var request = new HttpRequestMessage())
                    {
                        request.Method = method;
                        request.RequestUri = new Uri(uri);
                        if (useAuthorization) request.Headers.Add("Authorization", $"Bearer {token}");

                        // The body is serialized with Json.NET and sent as UTF-8 application/json
                        // content.
                        var json = JsonConvert.SerializeObject(body);

                        HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");

                        request.Content = content;

                        // .Result blocks the calling thread until the reply arrives, and failures
                        // come wrapped in an AggregateException, whose inner message the log line
                        // records.
                        response = client.SendAsync(request).Result;
                        // The body is read before the status check so that an error reply's text
                        // is still there for the log line.
                        responseContent = response.Content.ReadAsStringAsync().Result;

                        // Throws for any status outside 200–299, which sends control to the catch
                        // with response already set.
                        response.EnsureSuccessStatusCode();

                        return JsonConvert.DeserializeObject<T>(responseContent);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the request body, the full URI and the raw reply text at Info level, then
                // rethrows to the public method.
                _logger.Info($"action: Post, body: {JsonConvert.SerializeObject(body)}, uri: {uri}, response: {responseContent}, exception: {ex.Message}, InnerException: {ex.InnerException?.Message}");
                throw ex;
            }
            finally
            {
                // Runs on success and failure alike; when no reply came back, as on a timeout,
                // BadRequest is reported, so the caller never sees a 401 and does not retry.
                statusCode = response == null ? HttpStatusCode.BadRequest : response.StatusCode;
            }
        }


        /// <summary>
        /// Follows the same flow as PostT but sends no body; the header is left out when
        /// useAuthorization is false.
        /// </summary>
        private static T GetT<T>(HttpMethod method, string uri, string action, string token, out HttpStatusCode statusCode, bool useAuthorization = true) where T : class
        {
            var responseContent = string.Empty;

            uri = uri + action;

            HttpResponseMessage response = null;

            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(10);
                    using (var request = new HttpRequestMessage())
                    {
                        request.Method = method;
                        request.RequestUri = new Uri(uri);
                        if (useAuthorization) request.Headers.Add("Authorization", $"Bearer {token}");

                        response = client.SendAsync(request).Result;
                        responseContent = response.Content.ReadAsStringAsync().Result;

                        response.EnsureSuccessStatusCode();

                        return JsonConvert.DeserializeObject<T>(responseContent);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Info($"action: Get, uri: {uri}, response: {responseContent}, exception: {ex.Message}, InnerException: {ex.InnerException?.Message}");
                throw ex;
            }
            finally
            {
                statusCode = response == null ? HttpStatusCode.BadRequest : response.StatusCode;
            }
        }

        private static Stream GetStream(string uri, string action, string token, out HttpStatusCode statusCode)
        {
            Stream stream = null;

            uri = uri + action;

            HttpResponseMessage response = null;

            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(10);
                    using (var request = new HttpRequestMessage())
                    {
                        request.Method = HttpMethod.Get;
                        request.RequestUri = new Uri(uri);
                        // The header is always added, which matches the public GetStream always
                        // fetching a token.
                        request.Headers.Add("Authorization", $"Bearer {token}");

                        response = client.SendAsync(request).Result;
                        // On a non-success status this stream is not returned; the exception
                        // thrown by the status check reaches the caller instead.
                        stream = response.Content.ReadAsStreamAsync().Result;

                        response.EnsureSuccessStatusCode();

                        return stream;
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the JSON workers, this log line carries no response text, since the reply
                // is read as a stream.
                _logger.Info($"action: GetStream, uri: {uri}, exception: {ex.Message}, InnerException: {ex.InnerException?.Message}");
                throw ex;
            }
            finally
            {
                statusCode = response == null ? HttpStatusCode.BadRequest : response.StatusCode;
            }
        }
    }
}
