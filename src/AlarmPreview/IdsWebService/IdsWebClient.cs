/*
 * Sends one image and its mask as a multipart form to the detection service and turns the JSON
 * reply into detections. A single HttpClient, built with the API key header, carries every request
 * until Dispose. Both mask methods build the same two-part body and wait synchronously for the
 * reply. They deserialize an IDSResponse and return the first frame's detection list, or an empty
 * list. A status other than 200 or 404 raises a message box; the object endpoint also logs that
 * status and catches TaskCanceledException.
 */
namespace AlarmPreview.IdsWebService
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using NLog;
    using Newtonsoft.Json;
    using AlarmPreview.Interfaces;
    using Rallano.IDS.Models.WebService;
    using System.Windows;
    using System.Threading;
    using System.Threading.Tasks;

    public class IdsWebClient : IDisposable, IWebClient
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared by every call, so headers added in the constructor go out with each request.
        /// </summary>
        private HttpClient _httpClient;
        private string _idsUrl;
        private string _gunUrl;

        public IdsWebClient(WebClientInfo info)
        {
            _idsUrl = info.IdsUrl;
            _gunUrl = info.GunUrl;
            _httpClient = new HttpClient();
            // Set once here, so no per-call setup is needed for the key.
            _httpClient.DefaultRequestHeaders.Add("x-api-key", info.ApiKey);
        }

        /// <summary>
        /// Wraps the bytes as a form-data part whose name and filename are quoted by hand. For
        /// imageName "frame", the part is named "frame" with the filename "frame.jpg", whatever
        /// format the bytes actually hold.
        /// </summary>
        private ByteArrayContent GenerateByteArrayContent(byte[] imageByteArray, string imageName)
        {
            var byteArrayContent = new ByteArrayContent(imageByteArray);
            byteArrayContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = $"\"{imageName}\"",
                FileName = $"\"{imageName}.jpg\""
            };
            return byteArrayContent;
        }

        public Detection DetectGun(byte[] imageByteArray)
        {
            var detections = new Detection();

            return detections;
        }

        public List<Detection> DetectGunWithMask(byte[] imageByteArray, byte[] maskByteArray)
        {
            var detections = new List<Detection>();

            // The boundary comes from the current tick count: a tick value of 1234 yields the
            // boundary --1234, which separates the parts.
            var boundary = "--" + DateTime.Now.Ticks.ToString();
            using (MultipartFormDataContent content = new MultipartFormDataContent(boundary))
            {
                // Replaces the generated Content-Type with one written out verbatim.
                // TryAddWithoutValidation skips syntax checks on the value.
                content.Headers.Remove("Content-Type");
                content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);
                var imageName = "frame";
                var maskName = "mask";
                var byteArrayContent = GenerateByteArrayContent(imageByteArray, imageName);
                var maskArrayContent = GenerateByteArrayContent(maskByteArray, maskName);
                // The frame part goes into the body before the mask part.
                content.Add(byteArrayContent, $"\"{imageName}\"");
                content.Add(maskArrayContent, $"\"{maskName}\"");

                // .Result blocks the calling thread. A failed or timed-out request surfaces as an
                // AggregateException, which this method does not catch.
                using (var response = _httpClient.PostAsync(_gunUrl, content).Result)
                {
                    // The body is read before the status check so the error dialog can show it.
                    var responseString = response.Content.ReadAsStringAsync().Result;

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var idsResponse = JsonConvert.DeserializeObject<IDSResponse>(responseString);
                        // Only the first frame's detections are returned; an empty data list
                        // leaves the empty list created above.
                        if (idsResponse.PerFrameDetections.Count > 0)
                        {
                            detections = idsResponse.PerFrameDetections[0].Detections;
                        }
                    }
                    else if (response.StatusCode != HttpStatusCode.NotFound)
                    {
                        // A 404 falls through silently with an empty list. Any other non-200 code
                        // shows this modal box, which blocks until the user closes it.
                        MessageBox.Show("Cannot process request to Rallano IDS server.\n" +
                                        "Please check if Gun API URL or Key are valid.\n\n" +
                                        $"Error code: {response.StatusCode}\n" +
                                        $"Error message: {responseString}",
                                        "Rallano IDS Error",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Hand);
                    }
                }

                byteArrayContent.Dispose();
                maskArrayContent.Dispose();
            }

            return detections;
        }

        /// <summary>
        /// Builds the same request as DetectGunWithMask but posts it to the IDS URL, logs error
        /// statuses and catches TaskCanceledException.
        /// </summary>
        public List<Detection> DetectObjectsWithMask(byte[] imageByteArray, byte[] maskByteArray)
        {
            var detections = new List<Detection>();

            var boundary = "--" + DateTime.Now.Ticks.ToString();
            using (MultipartFormDataContent content = new MultipartFormDataContent(boundary))
            {
                content.Headers.Remove("Content-Type");
                content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);
                var imageName = "frame";
                var maskName = "mask";
                var byteArrayContent = GenerateByteArrayContent(imageByteArray, imageName);
                var maskArrayContent = GenerateByteArrayContent(maskByteArray, maskName);
                content.Add(byteArrayContent, $"\"{imageName}\"");
                content.Add(maskArrayContent, $"\"{maskName}\"");

                try
                {
                    // GetResult throws the TaskCanceledException of a timeout itself, not wrapped in
                    // an AggregateException, so the catch below logs it.
                    using (var response = _httpClient.PostAsync(_idsUrl, content).GetAwaiter().GetResult())
                        {
                            var responseString = response.Content.ReadAsStringAsync().Result;

                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                var idsResponse = JsonConvert.DeserializeObject<IDSResponse>(responseString);
                                if (idsResponse.PerFrameDetections.Count > 0)
                                {
                                    detections = idsResponse.PerFrameDetections[0].Detections;
                                }
                            }
                            else if (response.StatusCode != HttpStatusCode.NotFound)
                            {
                                // The status and body are logged before the modal box blocks the
                                // thread.
                                Logger.Error($"DetectObjectsWithMask: response.StatusCode: {response.StatusCode}, responseString: {responseString}");

                                MessageBox.Show("Cannot process request to Rallano IDS server.\n" +
                                                "Please check if API URL or Key are valid.\n\n" +
                                                $"Error code: {response.StatusCode}\n" +
                                                $"Error message: {responseString}",
                                                "Rallano IDS Error",
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Hand);
                            }
                            
                        }
                    } 
                catch (TaskCanceledException e)
                {
                    // Logged only when the exception's token reports no cancellation request; in
                    // every case detections stays the empty list.
                    if (!e.CancellationToken.IsCancellationRequested)
                    {
                        Logger.Error($"DetectObjectsWithMask: timeout, exception: {e.Message}, stackTrace: {e.StackTrace}, " +
                            $"innerException: {e.InnerException}");
                    }
                }

                byteArrayContent.Dispose();
                maskArrayContent.Dispose();
            }

            // Empty when the reply was not 200, when it carried no frames, or when a
            // TaskCanceledException was caught.
            return detections;
        }

        public Detection DetectObject(byte[] imageByteArray)
        {
            var detections = new Detection();

            return detections;
        }

        /// <summary>
        /// Releases the shared HttpClient; requests made afterwards fail with
        /// ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
