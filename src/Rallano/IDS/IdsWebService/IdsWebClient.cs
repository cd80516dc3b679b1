/*
 * Sends a camera frame and a mask to an HTTP detection service and turns the JSON reply into
 * detections. The constructor keeps the service URLs and puts the API key in a default header on
 * one HttpClient, which every request reuses until Dispose. DetectObjectsWithMask builds a
 * multipart form from the two images through GenerateByteArrayContent. It posts the form
 * synchronously by blocking on the task, and the status code decides whether it returns parsed
 * detections or shows a message box.
 */
using Newtonsoft.Json;
using Rallano.IDS.Interfaces;
using Rallano.IDS.Models.WebService;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Windows;

namespace Rallano.IDS.IdsWebService
{
    public class IdsWebClient : IDisposable, IWebClient
    {
        private HttpClient _httpClient;
        private string _idsUrl;
        private string _gunUrl;

        public IdsWebClient(WebClientInfo info)
        {
            _idsUrl = info.IdsUrl;
            _gunUrl = info.GunUrl;

            _httpClient = new HttpClient();
            // Default headers go out with every request from this client, so the key is set once
            // here and not per post.
            _httpClient.DefaultRequestHeaders.Add("x-api-key", info.ApiKey);
        }

        private ByteArrayContent GenerateByteArrayContent(byte[] imageByteArray, string imageName)
        {
            ByteArrayContent byteArrayContent = new ByteArrayContent(imageByteArray);
            // For imageName frame this gives a form-data disposition with name "frame" and
            // filename "frame.jpg", where the quote marks are part of the values.
            byteArrayContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data")
            {
                Name = "\"" + imageName + "\"",
                FileName = "\"" + imageName + ".jpg\""
            };
            return byteArrayContent;
        }

        public Detection DetectGun(byte[] imageByteArray)
        {
            Detection detection = new Detection();

            return detection;
        }

        public Detection DetectGunWithMask(byte[] imageByteArray, byte[] maskByteArray)
        {
            Detection detection = new Detection();
            return detection;
        }

        public List<Detection> DetectObjectsWithMask(byte[] imageByteArray, byte[] maskByteArray)
        {
            List<Detection> detections= new List<Detection>();

            // The current tick count makes the boundary differ from one call to the next.
            string boundary = "--" + DateTime.Now.Ticks.ToString();
            using (MultipartFormDataContent form = new MultipartFormDataContent(boundary))
            {
                // Replaces the content type with a raw header, so the boundary appears unquoted,
                // exactly as built above.
                form.Headers.Remove("Content-Type");
                form.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);

                string imageName = "frame";
                string maskName = "mask";

                var imageContent = GenerateByteArrayContent(imageByteArray, imageName);
                var maskContent = GenerateByteArrayContent(maskByteArray, maskName);

                form.Add(imageContent, "\"" + imageName + "\"");
                form.Add(maskContent, "\"" + maskName + "\"");

                // .Result blocks the calling thread until the post, and the read below, finish.
                using (HttpResponseMessage response = _httpClient.PostAsync(_idsUrl, form).Result)
                {
                    string responseString = response.Content.ReadAsStringAsync().Result;

                    // if OK, deserialize into object
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // deserialize detections
                        IDSResponse result = JsonConvert.DeserializeObject<IDSResponse>(responseString);

                        // if detections exist
                        if(result.PerFrameDetections.Count > 0)
                        {
                            // Only the first frame's detections are returned; any further frames
                            // in the reply are dropped.
                            detections = result.PerFrameDetections[0].Detections;
                        }
                    }
                    else if(response.StatusCode != HttpStatusCode.NotFound)
                    {
                        // A NotFound status ends quietly with the empty list. Any other non-OK
                        // status shows a modal error box on the calling thread and also returns
                        // the empty list.
                        MessageBox.Show($"Cannot process request to Rallano IDS server.\nPlease check if API URL or Key are valid.\n\n" +
                                        $"Error code: {response.StatusCode}\n" +
                                        $"Error message: {responseString}",
                                        "Rallano IDS Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                imageContent.Dispose();
                maskContent.Dispose();
            }

            return detections;
        }

        public Detection DetectObject(byte[] imageByteArray)
        {
            Detection detection = new Detection();

            return detection;
        }

        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
