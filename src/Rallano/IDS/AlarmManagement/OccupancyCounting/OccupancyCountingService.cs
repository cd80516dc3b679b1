/*
 * Connects an occupancy-counting backend to the video platform. It keeps a running count per
 * camera and raises a platform alarm once a count reaches the warning threshold. Counts live in
 * _countDict, keyed by local camera id. Initialize seeds them with StartingPoint, each socket
 * alarm adds its Counter, and a socket config change resets them all. Camera registration follows
 * the same order as the intrusion service (register, store ids, upload config). The config upload
 * first fetches a screenshot so that normalized mask and line points can be sent as pixel
 * coordinates. Heatmaps from the socket are passed on through HeatMapReceived, and
 * NewAlarmMessageHandler forwards alarms of the OCS event type to OnAlarmReceived.
 */
using Rallano.IDS.ConnectionManagement;
using Rallano.IDS.ConnectionManagement.OccupancyCounting;
using Rallano.IDS.Models;
using Rallano.IDS.Models.DbEntities;
using OcsCameraConfig = Rallano.IDS.Models.DbEntities.OcsCameraConfig;
using Rallano.IDS.Models.DTOs.Api;
using Rallano.IDS.Models.DTOs.Api.Options;
using Rallano.IDS.Models.DTOs.Api.Payloads;
using Rallano.IDS.Models.DTOs.Socket.OccupancyCounting;
using Rallano.IDS.Models.DTOs.OccupancyCounting;
using Rallano.IDS.Services;
using Rallano.IDS.ViewModels.Shared;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Windows;
using Rallano.IDS.ConnectionManagement.Http;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.SettingsManagement.OccupancyCounting;
using Rallano.IDS.Common;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;

namespace Rallano.IDS.AlarmManagement.OccupancyCounting
{
    public class OccupancyCountingService : ServiceBase
    {
        /// <summary>
        /// Raised with the HeatMapData object as the sender and empty args, the same pattern the
        /// socket client uses.
        /// </summary>
        public event EventHandler HeatMapReceived;

        public OccupancyCountingService() : 
               base(new OcsRedisConnection(), new OcsSocketClient(), SettingsManager.OcsGeneralSettings)
        {
        }

        public override void Initialize()
        {
            // Subscriptions and seeding happen only before the first initialization, so a repeated
            // Initialize neither doubles the handlers nor wipes running counts.
            if (!_isInitialized)
            {
                ((OcsSocketClient)_socketClient).AlarmRaised += OnSocketAlarmRised;
                ((OcsSocketClient)_socketClient).HeatMapReceived += OnSocketHeatMapReceived;

                foreach (var item in SettingsManager.OcsSettings)
                {
                    // Every configured camera starts at the configured starting point. Cameras
                    // added to the settings later start there at their first alarm.
                    _countDict[item.Key] = SettingsManager.OcsGeneralSettings.StartingPoint;
                }
            }

            // Runs the base initialization after the handlers are attached and the counts are
            // seeded.
            base.Initialize();

            Logger.Info("Occupancy Counting service initialized");
        }

        public List<OcsCameraConfig> GetCamerasToUpdate()
        {
            return _dbClient.GetOcsCameraConfigs().Where(c => c.IsActive).ToList();
        }

        /// <summary>
        /// Uses BindingId for the screenshot and BackendCameraId for the PUT, so
        /// UpdateBackendCameraId must have run first. If the screenshot stream is null, nothing is
        /// sent.
        /// </summary>
        public void SendCameraConfigToBanckend(OcsCameraConfig camera)
        {
            HttpConnection connection = new HttpConnection();

            string host = string.Format("http://{0}:{1}/", OcsSettings.Default.WebServiceHost, OcsSettings.Default.WebServicePort);
            // The screenshot is fetched by BindingId with the category=ocs query. Its only use is
            // to provide the frame's width and height.
            string urlActions = Constants.BackendActions.Camera + "/" + camera.BindingId + "/screenshot?category=ocs";

            var response = connection.GetStream(host, urlActions);
            if (response == null) return;

            // Image.FromStream needs the stream to stay open while the image is in use, which is
            // why the image is disposed before the stream further down.
            Image img = Image.FromStream(response);

            OccupancyCountingSettings settings = SettingsManager.GetOcsSettingByCamId(camera.CameraId);
            ApiRequestModel<AddCameraConfigOptionsOcs> request = new ApiRequestModel<AddCameraConfigOptionsOcs>
            {
                Options = new AddCameraConfigOptionsOcs
                {
                    OOI = settings.ObjectType.ToString().ToLower(),
                    Type = "rtsp",
                    ActiveArea = 1,
                    Category = "ocs",
                    AlertSchedule = "00:00-23:59"
                }
            };

            foreach (var point in settings.MaskBox)
            {
                // Normalized points are scaled to pixels. On a 1280x720 screenshot, (0.5, 0.25)
                // becomes (640, 180).
                request.Options.MaskPoints.Add(new List<double> { point.X * img.Width, point.Y * img.Height });
            }

            // Line points are scaled the same way as mask points, so both share the screenshot's
            // pixel space.
            foreach (var point in settings.MaskLine)
            {
                request.Options.LinePoints.Add(new List<double> { point.X * img.Width, point.Y * img.Height });
            }

            // The same variable now holds the camera resource path, which the PUT below targets.
            urlActions = Constants.BackendActions.Camera + "/" + camera.BackendCameraId;

            // Only the dimensions were needed, so the image and stream are released before the
            // network call.
            img.Dispose();
            response.Dispose();

            connection.Post<ApiResponseModel<AddCameraPayload>>(request, host, urlActions, HttpMethod.Put,
                                                    true, UserTypeEnum.Admin);
        }


        /// <summary>
        /// Step one of registration, as in the intrusion service. It returns null without any HTTP
        /// call when the camera has no OCS settings.
        /// </summary>
        public ApiResponseModel<AddCameraPayload> SendCameraToBanckend(OcsCameraConfig cameraConfig)
        {
            var item = SettingsManager.GetOcsSettingByCamId(cameraConfig.CameraId);
            if (item == null)
            {
                return null;
            }

            var request = new
            {
                source = item.Camera.RtspSource,
                name = item.Camera.Name,
                credentials_required = false,
                category = item.Camera.Category
            };

            string host = string.Format("http://{0}:{1}/",
                                        OcsSettings.Default.WebServiceHost,
                                        OcsSettings.Default.WebServicePort
                                        );
            HttpConnection connection = new HttpConnection();
            var response = connection.Post<ApiResponseModel<AddCameraPayload>>(request,
                                                                               host,
                                                                               Constants.BackendActions.Camera,
                                                                               HttpMethod.Post,
                                                                               true,
                                                                              UserTypeEnum.Admin
                                                                              );

            return response;
        }

        public void UpdateBackendCameraId(OcsCameraConfig cameraConfig, AddCameraPayload payload)
        {
            // A null payload leaves everything unchanged.
            if (payload == null) return;

            cameraConfig.BackendCameraId = payload.CameraId;
            cameraConfig.BindingId = payload.Id;

            // The cached settings get the new ids only if the save affected at least one row. The
            // config object itself is already changed either way.
            if (_dbClient.SaveOcsConfig(cameraConfig) > 0)
            {
                CameraItem camItem = SettingsManager.GetOcsSettingByCamId(cameraConfig.CameraId).Camera;
                camItem.BackendCameraId = payload.CameraId;
                camItem.BindingId = payload.Id;
            }
        }

        public void Close()
        {

        }



        /// <summary>
        /// The alarm data arrives as the sender. The try block sits inside the null check, so an
        /// unrecognised sender is skipped without logging.
        /// </summary>
        private void OnSocketAlarmRised(object sender, EventArgs e)
        {
            OcsAlarmData alarm = sender as OcsAlarmData;
            if (alarm != null)
            {
                Logger.Info($"OCS Socket raised alarm for camera {alarm.CameraId}, count: {alarm.Count}");
                try
                {
                    // Maps the backend camera id back to the local camera id. Unknown ids and
                    // inactive cameras are dropped before the count changes.
                    var cameraId = _dbClient.GetOcsConfigByBackendCameraId(alarm.CameraId)?.CameraId;
                    if (string.IsNullOrEmpty(cameraId)) return;

                    var camera = SettingsManager.GetOcsSettingByCamId(cameraId);
                    if (camera == null)return;
                    if (!camera.IsActive)return;

                    // Cameras added to the settings after Initialize have no entry yet and start
                    // at StartingPoint here.
                    if (!_countDict.ContainsKey(camera.Camera.Id))
                        _countDict[camera.Camera.Id] = SettingsManager.OcsGeneralSettings.StartingPoint;
                    // The count is cumulative across alarms. With StartingPoint 0,
                    // WarningThreshold 10 and counters 4, 4, 3, the totals are 4, 8 and 11, so
                    // only the third alarm raises a platform alarm. Every later alarm keeps
                    // raising one while the total stays at 10 or more.
                    _countDict[camera.Camera.Id] += alarm.Counter;

                    if (_countDict[camera.Camera.Id] >= SettingsManager.OcsGeneralSettings.WarningThreshold)
                    {
                        var source = new EventSource
                        {
                            FQID = camera.Camera.Id,
                            Name = camera.Camera.Name
                        };

                        // The object type is read again from the settings dictionary, using the
                        // local camera id as the key.
                        string objectType = CameraSettingsBase
                            .ObjectTypeToString(SettingsManager.OcsSettings[camera.Camera.Id].ObjectType);
                        var header = new EventHeader
                        {
                            ID = Guid.NewGuid(),
                            Class = objectType,
                            Type = Constants.OcsEventType,
                            Timestamp = DateTime.Now,
                            Message = $"Occupancy Counting warning threshold reached for {objectType}",
                            Name = "Occupancy Counting Alert",
                            Source = source,
                            Priority = 1,
                            PriorityName = "High",
                        };

                        // The description uses alarm.Count from the socket data, not the
                        // accumulated total in _countDict.
                        Alarm newAlarm = new Alarm
                        {
                            EventHeader = header,
                            StateName = "New",
                            State = 1,
                            Description = $"Warning threshold reached, count: {alarm.Count}"
                        };

                        // A snapshot is attached only when the socket supplied an image. That is
                        // why the handler below reads SnapshotList with a null-conditional.
                        if (alarm.Base64Image != null)
                        {
                            byte[] imageBytes = System.Convert.FromBase64String(alarm.Base64Image);
                            newAlarm.SnapshotList = new SnapshotList();
                            newAlarm.SnapshotList.Add(new Snapshot
                            {
                                Image = imageBytes
                            });
                        }


                        var message = new Message("Server.NewAlarmCommand", newAlarm);

                        EnvironmentManager.Instance.SendMessage(message);
                        Logger.Info($"OCS Socket alarm sent to event server for camera {alarm.CameraId}, count: {alarm.Count}");
                    }
                }
                catch (Exception ex)
                {
                    // An exception after the increment keeps the increased count even though no
                    // alarm was sent.
                    Logger.Error("OCS error in OnSocketAlarmRised, message: " + ex.Message);
                    MessageBox.Show("error: " + ex.Message, "Service error",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                
            }
        }


        private void OnSocketHeatMapReceived(object sender, EventArgs e)
        {
            // Heatmaps are forwarded unchanged. A sender of any other type is ignored.
            HeatMapData hm = sender as HeatMapData;
            if (hm != null)
            {
                HeatMapReceived?.Invoke(hm, EventArgs.Empty);
                Logger.Info("OCS heatmap data received");
            }
        }

        protected override object NewAlarmMessageHandler(Message message, FQID destination, FQID sender)
        {
            Alarm alarm = message.Data as Alarm;
            if (alarm != null)
            {
                // Logs every alarm it receives, before the OCS-type filter.
                Logger.Info("OCS, new alarm handled");
                if (alarm.EventHeader.Type == Constants.OcsEventType)
                {
                    IdsAlarm ids = new IdsAlarm
                    {
                        Date = alarm.EventHeader.Timestamp,
                        Type = alarm.EventHeader.Type,
                        Source = alarm.EventHeader.Source.Name,
                        Description = alarm.Description,
                        SourceFQID = alarm.EventHeader.Source.FQID,
                        Frame = alarm.SnapshotList?.FirstOrDefault()?.Image
                    };
                    OnAlarmReceived(ids, EventArgs.Empty);
                    Logger.Info($"OCS AlarmReceived invoked for {ids.Description}, time: {ids.Date}");
                }
            }
            return null;
        }



        protected override void OnSocketConnectionEstablished(object sender, EventArgs e)
        {
            Logger.Info("OCS Socket connection established");
        }

        protected override void OnSocketErrorOccured(object sender, EventArgs e)
        {
            Exception ex = sender as Exception;
            if (ex != null)
            {
                // The modal dialog is shown before logging, so the log entry waits until the user
                // closes it.
                MessageBox.Show("Socket connection error\n message: " + ex.Message, "Service error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                Logger.Error("OCS Socket error: " + ex.Message);
            }
        }

        protected override void OnSocketDisconnected(object sender, EventArgs e)
        {
            // Reconnects immediately on every disconnect event. The counts are kept.
            _socketClient.Connect();

            Logger.Info("OCS, socket client reconnected");
        }

        protected override void OnSocketConfigChanged(object sender, EventArgs e)
        {
            _socketClient.Disconnect();
            _socketClient.Connect();
            // Keys are copied to a list first, so the loop does not enumerate the same collection
            // it writes to. Every known camera goes back to StartingPoint. Cameras not in the
            // dictionary are unaffected until their first alarm.
            foreach (var key in _countDict.Keys.ToList())
            {
                _countDict[key] = SettingsManager.OcsGeneralSettings.StartingPoint;
            }

            Logger.Info("OCS, Socket config changed, reconnected");
        }

        protected override void OnRedisConnected(object sender, EventArgs e)
        {
            Logger.Info("OCS Redis connection established");
        }

        protected override void OnRedisConfigsReady(object sender, EventArgs e)
        {
            Logger.Info("OCS Redis configs successfully published");
        }

        protected override void OnRedisErrorOccured(object sender, EventArgs e)
        {
            Exception ex = sender as Exception;
            if (ex != null)
            {
                MessageBox.Show("Redis connection error\n message: " + ex.Message, "Service error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                Logger.Error("OCS Redis error: " + ex.Message);
            }
        }

        public override int RemoveCameraConfigFromDatabase(string cameraId)
        {
            // Returns the database client's result for the removed OCS camera config.
            return _dbClient.RemoveOcsCameraConfig(cameraId);
        }
    }
}
