/*
 * Integration tests that call the live backend at Backend.Url through HttpConnection. Cameras
 * registered by RegisterCamera and configured by SendConfig feed the later asserts. The tests
 * cover token renewal after a revoke, the null result and OnFail event when nothing listens,
 * screenshot streams, and camera removal through a camera tile's view model.
 */
using System;
using System.Drawing;
using System.Net.Http;
using Rallano.IDS.AlarmManagement.IntrusionDetection;
using Rallano.IDS.Common;
using Rallano.IDS.ConnectionManagement.Http;
using Rallano.IDS.Controls.IntrusionDetection;
using Rallano.IDS.Models;
using Rallano.IDS.Models.DTOs.Api;
using Rallano.IDS.Models.DTOs.Api.Options;
using Rallano.IDS.Models.DTOs.Api.Payloads;
using Rallano.IDS.ViewModels.Shared;
using Xunit;

namespace Rallano.IDS.Tests
{
    public class BackendCallTests
    {
        /// <summary>
        /// Posts a new camera with a fresh Guid in its source, so every call registers a distinct
        /// camera. The ?. yields null if Post returns null.
        /// </summary>
        private static AddCameraPayload RegisterCamera(HttpConnection connection)
        {
            var camera = new { source = "rtsp://bridge/live/" + Guid.NewGuid(), name = "Gate", credentials_required = false, category = "ocs" };
            return connection.Post<ApiResponseModel<AddCameraPayload>>(camera, Backend.Url, Constants.BackendActions.Camera,
                                                                       HttpMethod.Post)?.Payload;
        }

        /// <summary>
        /// Sends a PUT to Camera/{backendCameraId} with the object of interest "person". It returns
        /// the whole response, so a failed call gives null rather than a payload.
        /// </summary>
        private static ApiResponseModel<AddCameraPayload> SendConfig(HttpConnection connection, string backendCameraId)
        {
            var config = new ApiRequestModel<AddCameraConfigOptions> { Options = new AddCameraConfigOptions { OOI = "person" } };
            return connection.Post<ApiResponseModel<AddCameraPayload>>(config, Backend.Url,
                Constants.BackendActions.Camera + "/" + backendCameraId, HttpMethod.Put);
        }

        [Fact]
        public void CallsWithTheAdminTokenRegisterAndConfigureACamera()
        {
            var connection = new HttpConnection();

            var payload = RegisterCamera(connection);

            Assert.NotNull(payload.CameraId);
            Assert.NotNull(payload.Id);
            // The configure reply must name the same backend camera id that registration returned.
            Assert.Equal(payload.CameraId, SendConfig(connection, payload.CameraId).Payload.CameraId);
        }

        [Fact]
        public void ARejectedTokenIsRenewedOnceAndTheCallRetried()
        {
            var connection = new HttpConnection();
            Exception failure = null;
            // OnFail passes the exception as the sender, so failure holds it if the call gives up.
            connection.OnFail += (sender, e) => failure = (Exception)sender;
            // Ensures an admin token exists before it is revoked, so the next call meets a
            // rejected token rather than none.
            Assert.NotEmpty(new AuthorizationManager(UserTypeEnum.Admin, Backend.Url).GetToken());
            Backend.RevokeTokens();
            // The socket's kept token is revoked too; the socket renews none.
            new AuthorizationManager(UserTypeEnum.User, Backend.Url).ResetToken();

            // This must succeed after one renewal of the rejected token; a null failure shows
            // OnFail never fired.
            var reply = connection.Get<object>(HttpMethod.Get, Backend.Url, Constants.BackendActions.Ping);

            Assert.NotNull(reply);
            Assert.Null(failure);
        }

        [Fact]
        public void ABackendThatIsNotThereGivesNullAndRaisesOnFail()
        {
            var connection = new HttpConnection();
            var failures = 0;
            connection.OnFail += (sender, e) => failures++;

            // Port 1 has no listener: Get returns null and raises OnFail exactly once.
            Assert.Null(connection.Get<object>(HttpMethod.Get, Backend.Closed, Constants.BackendActions.Ping));
            Assert.Equal(1, failures);
            // An unreachable backend yields an empty token rather than an exception.
            Assert.Empty(new AuthorizationManager(UserTypeEnum.User, Backend.Closed).GetToken());
        }

        [Fact]
        public void GetStreamReturnsTheScreenshotOfABindingOnly()
        {
            var connection = new HttpConnection();
            var failures = 0;
            connection.OnFail += (sender, e) => failures++;
            var payload = RegisterCamera(connection);

            // A screenshot is served under the binding's Id; Image.FromStream must decode it to a
            // real image.
            using (var screenshot = Image.FromStream(connection.GetStream(Backend.Url, $"{Constants.BackendActions.Camera}/{payload.Id}/screenshot?category=ocs")))
                Assert.True(screenshot.Width > 0);
            // The same path with CameraId instead returns null, and that is the single failure
            // counted.
            Assert.Null(connection.GetStream(Backend.Url, $"{Constants.BackendActions.Camera}/{payload.CameraId}/screenshot?category=ocs"));
            Assert.Equal(1, failures);
        }

        [Fact]
        public void ACameraTileRemovesItsCameraFromTheBackend()
        {
            var connection = new HttpConnection();
            var payload = RegisterCamera(connection);
            var camera = new CameraItem { Name = "Gate", BackendCameraId = payload.CameraId };

            // Removal goes through the camera tile's view model, which finds the camera by
            // BackendCameraId.
            new ConfigurableIdsCameraVM(camera, new IntrusionDetectionService()).RemoveCameraFromBackend();

            // Configuring the removed camera now fails, so SendConfig gives null.
            Assert.Null(SendConfig(connection, payload.CameraId));
        }
    }
}
