/*
 * Watches the server's new-event messages and, for cameras switched on in the enabled map, opens a
 * 1280x720 JPEG live feed at one frame per second when a "Motion Detected" event arrives and
 * closes it on "Motion Stopped". Each delivered frame goes, with that camera's mask, to the web
 * client for object detection. When anything is found, boxes and captions are drawn on the frame
 * and it is saved under the media folder; one alarm is raised per distinct class and each
 * detection is stored through the database client. The constructor only builds state, so no event
 * is handled until StartDetectionThread runs; the Update methods swap the clients, the folder and
 * the camera map at run time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;
using Rallano.IDS;
using Rallano.IDS.AlarmManagement;
using Rallano.IDS.Interfaces;
using Rallano.IDS.Models.DbEntities;
using NLog;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Live;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Util.AdaptiveStreaming;
using BoundingBox = Rallano.IDS.Models.DbEntities.BoundingBox;
using Message = VideoOS.Platform.Messaging.Message;

namespace AlarmPreview
{
    /// <summary>
    /// Main service class
    /// </summary>
    public class AlarmDetectionService
    {
        private IDbClient _dbConnection;
        private IWebClient _webClient;
        /// <summary>
        /// Maps a camera FQID to an on/off flag; MotionEventHandler treats a camera missing from
        /// the map as off.
        /// </summary>
        private Dictionary<FQID, bool> _enabledCameras;
        private AlarmManagement.MotionDetectionConfigs _motionDetectionConfigs;
        private string _mediaFolder { get; set; }
        private Thread _thread;
        public Guid PluginId { get; set; }
        /// <summary>
        /// Checked at the start of every frame; while false, frames are dropped (their content is
        /// still disposed) but the feeds stay open.
        /// </summary>
        public bool IsDetectionEnabled = false;
        public bool IsGunDetectionEnabled = false;
        /// <summary>
        /// Open feeds keyed by camera FQID, at most one per camera, because InitJpegSource frees
        /// any existing feed before adding a new one.
        /// </summary>
        private Dictionary<FQID, JPEGLiveSource> _jpegLiveSourceList;
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public AlarmDetectionService(IWebClient webClient, IDbClient dbClient, string mediaFolder)
        {
            _webClient = webClient;
            _dbConnection = dbClient;
            _mediaFolder = mediaFolder;
            _jpegLiveSourceList = new Dictionary<FQID, JPEGLiveSource>();
            _motionDetectionConfigs = new AlarmManagement.MotionDetectionConfigs();
            _enabledCameras = new Dictionary<FQID, bool>();
            // The thread only runs RegisterHandlers and then ends; StartDetectionThread can start
            // it once only, since a Thread cannot be restarted.
            _thread = new Thread(RegisterHandlers);
            Logger.Info("Detection service initialized");
        }

        public void StartDetectionThread()
        {
            _thread.Start();
        }

        /// <summary>
        /// Replaces the whole map rather than merging, so any camera left out of the new map
        /// becomes disabled.
        /// </summary>
        public void UpdateEnabledCameras(Dictionary<FQID, bool> cameras)
        {
            lock (_enabledCameras)
            {
                _enabledCameras = cameras;
            }
        }

        public void UpdateWebClient(IWebClient webClient)
        {
            // The same lock is taken around the detection call in ProcessDetectedMotion, so the
            // old client is disposed only between calls, before the new one is stored.
            lock (_webClient)
            {
                _webClient.Dispose();
                _webClient = webClient;
            }
        }

        public void UpdateDbClient(IDbClient dbClient)
        {
            lock (_dbConnection)
            {
                _dbConnection = dbClient;
            }
        }

        public void UpdateMediaFolderPath(string path)
        {
            lock (_mediaFolder)
            {
                _mediaFolder = path;
            }
        }

        private void RegisterHandlers()
        {
            // Starts message communication with the master site server and subscribes
            // MotionEventHandler to new-event indications, so the handler sees every such event
            // and not only motion events.
            MessageCommunicationManager.Start(EnvironmentManager.Instance.MasterSite.ServerId);
            MessageCommunication mc = MessageCommunicationManager.Get(EnvironmentManager.Instance.MasterSite.ServerId);
            mc.RegisterCommunicationFilter(
                MotionEventHandler,
                new CommunicationIdFilter(MessageId.Server.NewEventIndication)
            );
            Logger.Info("Motion event handler is registered");
        }

        private object MotionEventHandler(Message message, FQID dest, FQID source)
        {
            Logger.Info("MotionEventHandler: called");
            if (message.MessageId == MessageId.Server.NewEventIndication)
            {
                BaseEvent baseEvent = message.Data as BaseEvent;
                if (baseEvent != null)
                {
                    // Only cameras present in the map with a true value pass; other sources are
                    // logged and ignored.
                    if (_enabledCameras.ContainsKey(baseEvent.EventHeader.Source.FQID)
                        && _enabledCameras[baseEvent.EventHeader.Source.FQID])
                    {
                        var eventSource = Configuration.Instance.GetItem(baseEvent.EventHeader.Source.FQID);
                        if (eventSource != null)
                        {
                            // Events are told apart only by their message text, so other event
                            // kinds for an enabled camera fall through both checks and do nothing.
                            if (baseEvent.EventHeader.Message == "Motion Detected")
                            {
                                Logger.Info("Start detecting object for camera " + eventSource.Name);
                                InitJpegSource(eventSource);
                            }
                            if (baseEvent.EventHeader.Message == "Motion Stopped")
                            {
                                Logger.Info("End detecting object for camera " + eventSource.Name);
                                FreeJpegSource(eventSource);
                            }
                        }
                    }
                    else
                    {
                        var eventSource = Configuration.Instance.GetItem(baseEvent.EventHeader.Source.FQID);
                        Logger.Info("MotionEventHandler: detection disabled for camera " + eventSource?.Name);
                    }
                }
            }
            // No reply is returned for the message.
            return null;
        }

        private void ProcessDetectedMotion(object sender, EventArgs e)
        {
            Logger.Debug("ProcessDetectedMotion: called");
            JPEGLiveSource source = null;
            try
            {
                // Returning here still runs the finally block, so the frame content is disposed.
                if (!IsDetectionEnabled) return;
                if (e is LiveContentEventArgs args && (source = sender as JPEGLiveSource) != null)
                {
                    if (args.LiveContent == null)
                    {
                        Logger.Error("ProcessDetectedMotion: args.LiveContent is null");
                    }
                    else if (args.LiveContent.Content.Length == 0)
                    {
                        Logger.Error("ProcessDetectedMotion: args.LiveContent.Content.Length == 0");
                    }
                    // A null or empty frame is logged above and skipped here.
                    if (args.LiveContent != null && args.LiveContent.Content.Length != 0)
                    {
                        // The frame path has the form <media>/frame_yyyy-MM-dd_T_HH-mm-ss.jpeg,
                        // and the mask path below swaps the name to mask_yyyy-MM-dd_T_HH-mm-ss.png
                        // in the same folder.
                        var frameImagePath = GenerateImagePath();
                        Logger.Info("ProcessDetectedMotion: start processing for image: " + frameImagePath);
                        var maskPath = Path.Combine(Path.GetDirectoryName(frameImagePath),
                            Path.GetFileName(frameImagePath).Replace("frame", "mask").Replace("jpeg", "png"));
                        // The camera's object id, as text, and the derived .png path are passed to
                        // Mask, and its result goes with the image to the web client.
                        var mask = _motionDetectionConfigs.Mask(source.Item.FQID.ObjectId.ToString(), maskPath);

                        List<Rallano.IDS.Models.WebService.Detection> detections;
                        // Held while the call runs, so UpdateWebClient cannot dispose the client in use.
                        lock (_webClient)
                            detections = _webClient.DetectObjectsWithMask(args.LiveContent.Content, mask);
                        Logger.Info($"ProcessDetectedMotion: found {detections.Count} detections on image {frameImagePath}");
                        if (detections.Count > 0)
                        {
                            var detectedClasses = new HashSet<string>();
                            var detectionFrame = new DetectionFrame(ImageFromBytes(args.LiveContent.Content));
                            foreach (var detection in detections)
                            {
                                // Box values are scaled by 1280 and 720, the feed size set in
                                // InitJpegSource, so they are read as fractions of the frame: X
                                // 0.25 and Width 0.5 give x 320 and w 640, and Y 0.5 gives y 360.
                                // The cast truncates toward zero.
                                int x = (int) (detection.BoundingBox.X*1280);
                                int y = (int) (detection.BoundingBox.Y*720);
                                int w = (int) (detection.BoundingBox.Width*1280);
                                int h = (int) (detection.BoundingBox.Height*720);
                                var rectangle = new Rectangle(x, y, w, h);
                                // A probability of 0.876 becomes 87 after truncation, giving a
                                // caption such as "person 87%".
                                var percents = (int) (detection.Probability*100);
                                detectionFrame
                                    .AddRectangle(rectangle)
                                    .AddCaption(detection.ClassName + " " + percents.ToString() + "%");
                                // The set gives one alarm per class, even when a class is detected
                                // several times in the frame.
                                detectedClasses.Add(detection.ClassName);
                            }
                            // The annotated image is saved before the alarms go out, because each
                            // alarm carries this path as its location.
                            detectionFrame.SaveImage(frameImagePath);
                            Logger.Info($"ProcessDetectedMotion: detected frame is saved at path {frameImagePath}");

                            foreach (var detectedClass in detectedClasses)
                            {
                                SendAlarm(detectedClass, frameImagePath, source.Item);
                                Logger.Info($"ProcessDetectedMotion: alarm sended {frameImagePath}");
                            }

                            // Every detection, repeated classes included, gets its own database
                            // row with the same image path.
                            foreach (var detection in detections)
                            {
                                AddDetectionToDB(detection, frameImagePath, source.Item);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure while handling the frame, whether from the web client, drawing,
                // saving, alarms or the database, skips the rest of that frame and shows a modal
                // message box on the thread that raised the event.
                System.Windows.MessageBox.Show("Error: " + exc.Message + "\n",
                                                "Rallano IDS Error",
                                                System.Windows.MessageBoxButton.OK,
                                                System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                (e as LiveContentEventArgs)?.LiveContent?.Dispose();
            }
        }

        /// <summary>
        /// Empty input throws instead of reaching Image.FromStream. The image is a bitmap of its
        /// own, which outlives the decoding stream.
        /// </summary>
        private Image ImageFromBytes(byte[] imageBytes)
        {
            if (imageBytes.Length == 0)
                throw new Exception("length of image bytes is 0");
            return Rallano.IDS.Helpers.ImageHelper.ImageFromBytes(imageBytes);
        }

        private byte[] DemaskImage(byte[] imageBytes, byte[] maskBytes)
        {
            var image = new MemoryStream(imageBytes);
            var imageBitmap = new Bitmap(image);
            var mask = new MemoryStream(maskBytes);
            var maskBitmap = new Bitmap(mask);
            if (imageBitmap.Width != maskBitmap.Width)
                throw new Exception("image.width != mask.width");
            for (int i = 0; i < maskBitmap.Width; ++i)
            {
                for (int j = 0; j < maskBitmap.Height; ++j)
                {
                    if (maskBitmap.GetPixel(i, j).R == 0)
                    {
                        imageBitmap.SetPixel(i, j, Color.Black);
                    }
                }
            }
            using (var detectionFrame = new Bitmap(imageBitmap))
            {
                detectionFrame.Save(GenerateImagePath(), System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            var memStream = new MemoryStream();
            imageBitmap.Save(memStream, System.Drawing.Imaging.ImageFormat.Jpeg);
            memStream.Seek(0, SeekOrigin.Begin);
            return memStream.ToArray();
        }

        /// <summary>
        /// Builds an alarm for the camera item and sends it to the server as a NewAlarmCommand. The
        /// class name appears only in the header message, for example "car Detected"; the header
        /// class and the description are fixed texts.
        /// </summary>
        private void SendAlarm(string className, string imagePath, Item source)
        {
            var eventSource = new EventSource()
            {
                FQID = source.FQID,
                Name = source.Name
            };
            // The timestamp is set five seconds before the current local time.
            var eventHeader = new EventHeader()
            {
                ID = Guid.NewGuid(),
                Class = "Person",
                Type = "Rallano IDS event",
                Timestamp = DateTime.Now.AddSeconds(-5),
                Message = className + " Detected",
                Name = "IDS Alert",
                Source = eventSource,
                Priority = 1,
                PriorityName = "High"
            };
            var alarm = new Alarm()
            {
                EventHeader = eventHeader,
                StateName = "New",
                State = 1,
                Description = "Rallano-IDS: intruder detected",
                Location = imagePath
            };
            EnvironmentManager.Instance.SendMessage(
                new Message(MessageId.Server.NewAlarmCommand)
                {
                    Data = alarm
                });
        }

        /// <summary>
        /// Stores the local time, the raw fractional box values rather than the pixel ones drawn on
        /// the frame, the saved image path and the camera name.
        /// </summary>
        private void AddDetectionToDB(Rallano.IDS.Models.WebService.Detection detection,
            string imagePath, Item source)
        {
            _dbConnection.AddFrame(new Rallano.IDS.Models.DbEntities.Detection()
            {
                FileName = imagePath,
                Date = DateTime.Now,
                ClassName = detection.ClassName,
                BBox = new BoundingBox()
                {
                    Height = detection.BoundingBox.Height,
                    Width = detection.BoundingBox.Width,
                    X = detection.BoundingBox.X,
                    Y = detection.BoundingBox.Y,
                },
                CameraSource = new Rallano.IDS.Models.DbEntities.Camera()
                {
                    CameraName = source.Name
                }
            });
        }

        private string GenerateImagePath()
        {
            // Uses local time at one-second resolution; the quoted '-' and '_T_' parts are
            // literal, and the name is joined to the folder with a forward slash.
            var timestamp = DateTime.Now.ToString("yyyy'-'MM'-'dd'_T_'HH'-'mm'-'ss");
            return _mediaFolder + "/frame_" + timestamp + ".jpeg";
        }

        private void InitJpegSource(Item item)
        {
            // A source still open from an earlier "Motion Detected" is freed first.
            FreeJpegSource(item);
            // Requests 1280x720, which matches the factors used to scale boxes. The aspect ratio
            // is kept, the stream closest to that resolution is chosen, and frames arrive at one
            // per second.
            var jpegLiveSource = new JPEGLiveSource(item);
            jpegLiveSource.Width = 1280;
            jpegLiveSource.Height = 720;
            jpegLiveSource.SetWidthHeight();
            jpegLiveSource.LiveModeStart = true;
            jpegLiveSource.SetKeepAspectRatio(true, true);
            jpegLiveSource.StreamSelectionParams.SetStreamAdaptiveResolution(1280, 720);
            jpegLiveSource.StreamSelectionParams.StreamSelectionType = StreamSelectionType.ClosestResolution;
            jpegLiveSource.FPS = 1;
            jpegLiveSource.Init();
            // Each delivered frame calls ProcessDetectedMotion with this source as the sender,
            // which is how the handler finds the camera item.
            jpegLiveSource.LiveContentEvent += ProcessDetectedMotion;
            _jpegLiveSourceList[item.FQID] = jpegLiveSource;
        }

        private void FreeJpegSource(Item item)
        {
            // Does nothing for a camera with no open feed, so InitJpegSource can call it
            // unconditionally and a repeated "Motion Stopped" has no effect.
            if (!_jpegLiveSourceList.ContainsKey(item.FQID))
                return;
            // Unsubscribes before Close so no further frames from this source reach
            // ProcessDetectedMotion, then removes the source from the map.
            _jpegLiveSourceList[item.FQID].LiveContentEvent -= ProcessDetectedMotion;
            _jpegLiveSourceList[item.FQID].Close();
            _jpegLiveSourceList.Remove(item.FQID);
        }
    }
}
