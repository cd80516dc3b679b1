/*
 * Connects an intrusion-detection backend to the video platform's event server. It registers
 * cameras and their mask areas with the backend over HTTP, and turns socket alarms into platform
 * alarms. Registering a camera takes three calls in order. SendCameraToBanckend posts the camera
 * and returns the backend payload. UpdateBackendCameraId stores the returned ids in the database
 * and in the in-memory settings. SendCameraConfigToBanckend then PUTs mask and schedule options to
 * the stored BackendCameraId. Socket alarms are matched to a local camera, boxed and captioned,
 * and sent as "Server.NewAlarmCommand" messages; NewAlarmMessageHandler turns incoming alarms of
 * the IDS event type into IdsAlarm objects for OnAlarmReceived.
 */
using Rallano.IDS.ConnectionManagement.Http;
using Rallano.IDS.ConnectionManagement.Ids;
using Rallano.IDS.ConnectionManagement.IntrusionDetection;
using Rallano.IDS.Helpers;
using Rallano.IDS.Models;
using Rallano.IDS.Models.DbEntities;
using IdsCameraConfig = Rallano.IDS.Models.DbEntities.IdsCameraConfig;
using Rallano.IDS.Models.DTOs.Api;
using Rallano.IDS.Models.DTOs.Api.Options;
using Rallano.IDS.Models.DTOs.Api.Payloads;
using Rallano.IDS.Models.DTOs.Socket.IntrusionDetection;
using Rallano.IDS.Services;
using Rallano.IDS.ViewModels.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.SettingsManagement.IntrusionDetection;
using Rallano.IDS.Common;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using System.Drawing;

namespace Rallano.IDS.AlarmManagement.IntrusionDetection
{
    public class IntrusionDetectionService : ServiceBase
    {
        /// <summary>
        /// Gives the base class the IDS Redis connection, the IDS socket client and the IDS general
        /// settings, so every connection the service uses is bound to IDS configuration.
        /// </summary>
        public IntrusionDetectionService() :
               base(new IdsRedisConnection(), new IdsSocketClient(), SettingsManager.IdsGeneralSettings)
        {
        }

        public override void Initialize()
        {
            // The handler is attached only while _isInitialized is false. If Initialize runs again
            // after that flag is set, the handler is not attached a second time, which would
            // otherwise turn every socket alarm into duplicate platform alarms.
            if (!_isInitialized)
            {
                ((IdsSocketClient)_socketClient).AlarmRaised += OnSocketAlarmRised;
            }

            base.Initialize();

            Logger.Info("Intrusion Detection Service initialized");
        }

        /// <summary>
        /// Needs BackendCameraId to be filled in first, which UpdateBackendCameraId does. If no IDS
        /// settings exist for the camera, reading settings.ObjectType throws
        /// NullReferenceException. The schedule "00:00-23:59" covers the whole day, and the object
        /// type is sent as its lowercased enum name.
        /// </summary>
        public void SendCameraConfigToBanckend(IdsCameraConfig camera)
        {
            IntrusionDetectionSettings settings = SettingsManager.GetIdsSettingByCamId(camera.CameraId);

            var request = new ApiRequestModel<AddCameraConfigOptions>
            {
                Options = new AddCameraConfigOptions
                {
                    OOI = settings.ObjectType.ToString().ToLower(),
                    Type = "rtsp",
                    ActiveArea = 1,
                    Category = "ids",
                    AlertSchedule = "00:00-23:59"
                }
            };
            // Each mask point is sent as an [X, Y] pair exactly as stored, unscaled. The occupancy
            // service instead multiplies its points by the screenshot size.
            foreach (var point in settings.MaskBox)
            {
                request.Options.MaskPoints.Add(new List<double> { point.X, point.Y });
            }

            string host = string.Format("http://{0}:{1}/", IdsSettings.Default.WebServiceHost, IdsSettings.Default.WebServicePort);
            // Appending the backend camera id makes the PUT address that camera's existing
            // resource instead of the camera collection used for creation.
            string actions = Constants.BackendActions.Camera + "/" + camera.BackendCameraId;

            HttpConnection connection = new HttpConnection();
            connection.Post<ApiResponseModel<AddCameraPayload>>(request, host, actions, HttpMethod.Put,
                                                                true, UserTypeEnum.Admin);
        }

        public List<IdsCameraConfig> GetCamerasToUpdate()
        {
            return _dbClient.GetIdsCameraConfigs().Where(c => c.IsActive).ToList();
        }


        /// <summary>
        /// Step one of registration. It returns null, without any HTTP call, when the camera has no
        /// IDS settings. The returned payload's ids are what UpdateBackendCameraId persists.
        /// </summary>
        public ApiResponseModel<AddCameraPayload> SendCameraToBanckend(IdsCameraConfig cameraConfig)
        {
            var item = SettingsManager.GetIdsSettingByCamId(cameraConfig.CameraId);
            if (item == null)
            {
                return null;
            }

            // An anonymous object, so the property names (source, name, credentials_required,
            // category) become the field names of the request body as written.
            var request = new
            {
                source = item.Camera.RtspSource,
                name = item.Camera.Name,
                credentials_required = false,
                category = item.Camera.Category
            };

            string host = string.Format("http://{0}:{1}/",
                                        IdsSettings.Default.WebServiceHost,
                                        IdsSettings.Default.WebServicePort
                                        );
            HttpConnection connection = new HttpConnection();
            ApiResponseModel<AddCameraPayload> response = connection.Post<ApiResponseModel<AddCameraPayload>>(
                request, 
                host, 
                Constants.BackendActions.Camera, 
                HttpMethod.Post, 
                true, 
                UserTypeEnum.Admin
            );

            return response;
        }

        public void UpdateBackendCameraId(IdsCameraConfig cameraConfig, AddCameraPayload payload)
        {
            // A null payload, for example from a failed registration, leaves both the database row
            // and the in-memory settings unchanged.
            if (payload == null) return;

            // The config object is changed before the save. If the save reports zero rows, this
            // object still holds the new ids while the in-memory settings keep the old ones.
            cameraConfig.BackendCameraId = payload.CameraId;
            cameraConfig.BindingId = payload.Id;

            if (_dbClient.SaveIdsConfig(cameraConfig) > 0)
            {
                // Mirrors the ids into the cached settings so later alarm lookups and config
                // uploads see them without reloading. This throws if the camera's settings are
                // gone.
                var item = SettingsManager.GetIdsSettingByCamId(cameraConfig.CameraId).Camera;
                item.BackendCameraId = payload.CameraId;
                item.BindingId = payload.Id;
            }
        }

        public void Close()
        {

        }



        /// <summary>
        /// The socket client passes the alarm data as the sender, not in the event args. Any other
        /// sender type is ignored.
        /// </summary>
        private void OnSocketAlarmRised(object sender, EventArgs e)
        {
            try
            {
                IdsAlarmData alarm = sender as IdsAlarmData;
                if (alarm != null)
                {
                    Logger.Info("IDS: alarm received from socket: " + alarm.Camera.Name);

                    // Alarms carry the backend's camera id, which is mapped back to the local
                    // camera id through the database. Unknown ids are dropped silently.
                    var cameraId = _dbClient.GetIdsConfigByBackendCameraId(alarm.CameraId)?.CameraId;
                    if (string.IsNullOrEmpty(cameraId)) return;

                    var camera = SettingsManager.GetIdsSettingByCamId(cameraId);
                    if (camera == null)return;
                    // Alarms for cameras marked inactive in the settings are discarded before any
                    // decoding work.
                    if (!camera.IsActive)return;

                    // Invalid base64 throws FormatException here, which the catch below logs and
                    // shows.
                    byte[] imageBytes = System.Convert.FromBase64String(alarm.FrameBase64);
                    Image image = ImageHelper.ImageFromBytes(imageBytes);
                    DetectionFrame detectionFrame = new DetectionFrame(image);

                    var source = new EventSource
                    {
                        FQID = camera.Camera.Id,
                        Name = camera.Camera.Name
                    };

                    foreach (var result in alarm.Objects)
                    {
                        // Object coordinates are fractions of the frame. On a 640x480 frame, X
                        // 0.25 and Width 0.1 give x 160 and width 64. A probability of 0.873
                        // becomes 87, because the cast truncates.
                        int x = (int)(result.X * image.Width);
                        int y = (int)(result.Y * image.Height);
                        int width = (int)(result.Width * image.Width);
                        int height = (int)(result.Height * image.Height);
                        int probability = (int)(result.ObjectProbability * 100);

                        Rectangle rectangle = new Rectangle(x, y, width, height);

                        image = detectionFrame.AddRectangle(rectangle).AddCaption($"{result.Label} {probability}%").GetImage();

                        // The frame is re-encoded for every object, so each alarm gets a snapshot
                        // taken after that object's box and caption were drawn.
                        imageBytes = ImageHelper.BytesFromImage(image);

                        // One platform alarm is raised per detected object, each with a fresh
                        // Guid. Type is set to IdsEventType so that NewAlarmMessageHandler
                        // recognises it. The message text keeps the raw fraction, while the
                        // caption shows the percentage.
                        var header = new EventHeader
                        {
                            ID = Guid.NewGuid(),
                            Class = result.Label,
                            Type = Constants.IdsEventType,
                            Timestamp = DateTime.Now,
                            Message = $"Detected object type {result.Label}, probability {result.ObjectProbability}",
                            Name = "Intrusion detection Alert",
                            Source = source,
                            Priority = 1,
                            PriorityName = "High",
                        };
                        var alm = new Alarm
                        {
                            EventHeader = header,
                            StateName = "New",
                            State = 1,
                            Description = result.Label + " detected",
                            SnapshotList = new SnapshotList { new Snapshot { Image = imageBytes } }
                        };

                        var message = new Message("Server.NewAlarmCommand", alm);

                        // Sends the alarm to the platform's event server through the environment's
                        // message bus.
                        EnvironmentManager.Instance.SendMessage(message);
                        Logger.Info("IDS: alarm data sent to event server " + alm.EventHeader.Message);
                    }

                    image.Dispose();
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so objects after the failing one in the same socket
                // alarm are not sent. The message box is modal and blocks this handler until it is
                // dismissed.
                Logger.Error("IDS: in function OnSocketAlarmRised, message: " + ex.Message);
                MessageBox.Show("error message: " + ex.Message, "Service error");
            }
        }

        /// <summary>
        /// Only alarms whose header type equals IdsEventType are forwarded, so alarms of other
        /// types on the same message stream are ignored. Alarms raised by this service always carry
        /// a snapshot list, and the first snapshot becomes the frame. Returning null sends no
        /// reply.
        /// </summary>
        protected override object NewAlarmMessageHandler(Message message, FQID destination, FQID sender)
        {
            Alarm alarm = message.Data as Alarm;
            if (alarm != null)
            {
                if (alarm.EventHeader.Type == Constants.IdsEventType)
                {
                    IdsAlarm ids = new IdsAlarm
                    {
                        Date = alarm.EventHeader.Timestamp,
                        Type = alarm.EventHeader.Type,
                        Source = alarm.EventHeader.Source.Name,
                        Description = alarm.Description,
                        SourceFQID = alarm.EventHeader.Source.FQID,
                        Frame = alarm.SnapshotList.FirstOrDefault()?.Image
                    };
                    OnAlarmReceived(ids, EventArgs.Empty);
                    Logger.Info("IDS: alarm handled, desc: " + alarm.Description);
                }
            }
            return null;
        }

        /// <summary>
        /// Reconnects so that new socket settings take effect. Disconnecting first avoids keeping
        /// the old connection open alongside the new one.
        /// </summary>
        protected override void OnSocketConfigChanged(object sender, EventArgs e)
        {
            _socketClient.Disconnect();
            _socketClient.Connect();

            Logger.Info("IDS: socket config changed -> reconnect");
        }

        /// <summary>
        /// The exception arrives as the sender. Errors are only logged here, with no dialog, unlike
        /// Redis errors.
        /// </summary>
        protected override void OnSocketErrorOccured(object sender, EventArgs e)
        {
            Exception ex = sender as Exception;
            if (ex != null)
            {
                Logger.Error("IDS: socket error occured, message: " + ex.Message);
            }
        }

        protected override void OnSocketConnectionEstablished(object sender, EventArgs e)
        {
            Logger.Info("IDS: socket connection established");
        }

        protected override void OnSocketDisconnected(object sender, EventArgs e)
        {
            // Reconnects immediately on every disconnect event.
            _socketClient.Connect();

            Logger.Info("IDS, socket client reconnected");
        }

        protected override void OnRedisConfigsReady(object sender, EventArgs e)
        {
            Logger.Info("IDS: OnRedisConfigsReady called");
        }

        protected override void OnRedisConnected(object sender, EventArgs e)
        {
            Logger.Info("IDS: OnRedisConnected called");
        }

        protected override void OnRedisErrorOccured(object sender, EventArgs e)
        {
            var ex = sender as Exception;
            if (ex != null)
            {
                Logger.Error("IDS: redis error message " + ex.Message);
                // A modal dialog, so it waits for the user before the handler returns.
                MessageBox.Show("Redis connection error\n message: " + ex.Message, "Service error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public override int RemoveCameraConfigFromDatabase(string cameraId)
        {
            // Returns the database client's result, the count the base contract expects.
            return _dbClient.RemoveIdsCameraConfig(cameraId);
        }
    }
}
