/*
 * Shows a camera's live image inside a view item and draws that camera's configured mask over it
 * on a canvas. The constructor creates, configures and connects an image viewer. It then
 * subscribes to the camera's intrusion-detection or occupancy-counting settings, depending on the
 * category. Loading, resizing and every settings change all redraw the mask through DrawMask. For
 * occupancy counting, the flip toggle sends a PATCH request to the web service. Close detaches the
 * settings handler and disconnects and disposes the viewer.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Rallano.IDS.AlarmControls;
using Rallano.IDS.ConnectionManagement.Http;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.SettingsManagement.IntrusionDetection;
using Rallano.IDS.SettingsManagement.OccupancyCounting;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Live;

namespace Rallano.IDS.Controls.Shared
{
    /// <summary>
    /// Interaction logic for LiveViewControl.xaml
    /// </summary>
    public partial class LiveViewControl : ViewItemWpfUserControl, INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties and Fields

        /// <summary>
        /// Raises PropertyChanged with the calling member's name, so the property setters need not
        /// pass one.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        private bool _isHeatMapEnabled;
        public bool IsHeatMapEnabled
        {
            get => _isHeatMapEnabled;
            set
            {
                if (value == _isHeatMapEnabled) return;
                _isHeatMapEnabled = value;
                OnPropertyChanged();
            }
        }

        private byte[] _heatMap;
        public byte[] HeatMap
        {
            get { return _heatMap; }
            set
            {
                // Arrays are compared by reference, not content, so assigning a new array with the
                // same bytes still notifies.
                if (value == _heatMap) return;
                _heatMap = value;
                OnPropertyChanged();
            }
        }

        private ImageViewerWpfControlInternal _imageViewerControl;
        private CategoryEnum _category;
        private FQID _cameraId;

        #endregion

        #region Ctor

        public LiveViewControl(FQID cameraId, bool useHeatmap, CategoryEnum category)
        {
            InitializeComponent();
            if (useHeatmap == false)
            { HeatmapCheckbox.Visibility = Visibility.Collapsed; }
            // XAML bindings such as the heatmap checkbox resolve against this control itself.
            DataContext = this;

            // The viewer is created for this view item's window. Loaded and SizeChanged are hooked
            // before Initialize and Connect, so the viewer's first layout already draws the mask.
            _imageViewerControl = ClientControl.Instance.CreateImageViewerWpfControlInternal(WindowInformation);
            _imageViewerControl.CameraFQID = cameraId;
            _imageViewerControl.EnableVisibleTimestamp = true;
            _imageViewerControl.EnableMouseControlledPtz = true;
            _imageViewerControl.EnableMousePtzEmbeddedHandler = false;
            _imageViewerControl.EnableDigitalZoom = false;
            _imageViewerControl.ClipToBounds = true;
            _imageViewerControl.EnableVisibleHeader = false;
            _imageViewerControl.Loaded += OnLiveViewLoaded;
            _imageViewerControl.SizeChanged += ViewerSizeChanged;
            _imageViewerControl.Initialize();
            _imageViewerControl.Connect();

            _category = category;
            _cameraId = cameraId;

            // A category other than these two subscribes to nothing, and the flip controls stay
            // visible with no handler.
            switch (_category)
            {
                case CategoryEnum.IDS:
                    // The settings object is found by the camera's object id as a string. Because
                    // it holds this handler, and so this control, Close removes it again.
                    SettingsManager.GetIdsSettingByCamId(_cameraId.ObjectId.ToString()).SettingsChanged += SettingsChanged;
                    flipToggle.Visibility = Visibility.Collapsed;
                    flipTxt.Visibility = Visibility.Collapsed;
                    break;
                case CategoryEnum.OCS:
                    SettingsManager.GetOcsSettingByCamId(_cameraId.ObjectId.ToString()).SettingsChanged += SettingsChanged;
                    // Checked and Unchecked share one handler, which reads IsChecked itself rather
                    // than the event.
                    flipToggle.Checked += FlipToggle;
                    flipToggle.Unchecked += FlipToggle;
                    break;
            }

            LiveViewPanel.Children.Add(_imageViewerControl);
        }

        private void FlipToggle(object sender, RoutedEventArgs e)
        {
            // The setting is looked up at click time, so the backend camera id sent is the current
            // one.
            var setting = SettingsManager.GetOcsSettingByCamId(_cameraId.ObjectId.ToString());
            var connection = new HttpConnection();
            var url = $"http://{OcsSettings.Default.WebServiceHost}:{OcsSettings.Default.WebServicePort}/";
            var action = $"{Common.Constants.BackendActions.Camera}/ocs/invert";
            // IsChecked is read with .Value, so the toggle must be true or false here, not null.
            var param = new { CameraId = setting.Camera.BackendCameraId, IsFlipImage = flipToggle.IsChecked.Value };
            // The anonymous object is posted with the PATCH verb to the base URL plus the action
            // path; the returned value is not used.
            connection.Post<dynamic>(param, url, action, new System.Net.Http.HttpMethod("PATCH"));
        }

        private void SettingsChanged(object sender, System.EventArgs e)
        {
            DrawMask();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Loaded and SizeChanged both redraw because the mask's canvas position depends on the
        /// viewer's current size and paint size.
        /// </summary>
        private void OnLiveViewLoaded(object sender, RoutedEventArgs e)
        {
            DrawMask();
        }

        private void ViewerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            DrawMask();
        }

        private void ClearCanvas()
        {
            // Children are first copied to an array, since removing from the collection while
            // enumerating it would break the enumeration. Only polygons are removed; other
            // children stay.
            var children = new UIElement[_canvas.Children.Count];
            _canvas.Children.CopyTo(children, 0);
            foreach (var child in children)
            {
                if (child is Polygon poly)
                {
                    _canvas.Children.Remove(poly);
                }
            }
        }

        /// <summary>
        /// Mask points are fractions of the painted image and are scaled by PaintSize, then shifted
        /// by the margin around the image.
        /// </summary>
        private void DrawMask()
        {
            // Half the spare space on each axis is the offset of the centred image. Example: a
            // viewer 800 wide painting 640 gives width = 80, so x = 0.5 maps to 0.5 * 640 + 80 =
            // 400. Note that height holds the vertical offset and width the horizontal one.
            var height = (_imageViewerControl.ActualHeight - _imageViewerControl.PaintSize.Height) / 2;
            var width = (_imageViewerControl.ActualWidth - _imageViewerControl.PaintSize.Width) / 2;

            // Old polygons are cleared first so that repeated redraws do not stack copies.
            ClearCanvas();
            switch (_category)
            {
                case CategoryEnum.IDS:
                    var setting = SettingsManager.GetIdsSettingByCamId(_cameraId.ObjectId.ToString());
                    var maskBoxes = setting.MaskBox;
                    // MaskBox is read four points at a time, each group becoming one red polygon.
                    // With 9 points, two polygons are drawn and the ninth point is never added.
                    PointCollection point = new PointCollection(4);
                    foreach (var box in maskBoxes)
                    {
                        var maskPoint = new Point(box.X * _imageViewerControl.PaintSize.Width + width, box.Y * _imageViewerControl.PaintSize.Height + height);
                        point.Add(maskPoint);
                        if (point.Count == 4)
                        {
                            Polygon polygon = new Polygon
                            {
                                StrokeThickness = 1,
                                Stroke = Brushes.Red,
                                Points = point
                            };
                            _canvas.Children.Add(polygon);
                            // A fresh collection is started because the finished one now belongs
                            // to the polygon just added.
                            point = new PointCollection(4);
                        }
                    }
                    break;
                case CategoryEnum.OCS:
                    var ocsSetting = SettingsManager.GetOcsSettingByCamId(_cameraId.ObjectId.ToString());
                    List<PerimeterPoint> maskPoints = ocsSetting.MaskLine;
                    // The line moves only when there are exactly two points; otherwise it keeps
                    // its previous coordinates.
                    if (maskPoints.Count == 2)
                    {
                        var X1 = maskPoints[0].X * _imageViewerControl.PaintSize.Width + width;
                        var Y1 = maskPoints[0].Y * _imageViewerControl.PaintSize.Height + height;
                        var X2 = maskPoints[1].X * _imageViewerControl.PaintSize.Width + width;
                        var Y2 = maskPoints[1].Y * _imageViewerControl.PaintSize.Height + height;

                        _line.X1 = X1;
                        _line.Y1 = Y1;
                        _line.X2 = X2;
                        _line.Y2 = Y2;
                    }

                    var maskArea = ocsSetting.MaskBox;
                    // Only exactly four corners draw the white area polygon; any other count draws
                    // nothing.
                    if (maskArea.Count == 4)
                    {
                        Polygon polygon = new Polygon
                        {
                            StrokeThickness = 1,
                            Stroke = Brushes.White
                        };
                        foreach (var corner in maskArea)
                        {
                            var maskPoint = new Point(corner.X * _imageViewerControl.PaintSize.Width + width, corner.Y * _imageViewerControl.PaintSize.Height + height);
                            polygon.Points.Add(maskPoint);
                        }
                        _canvas.Children.Add(polygon);
                    }
                    break;
            }
        }

        public override void Init()
        {

        }

        public override void Close()
        {
            // The camera's settings outlive this control, so its handler is removed. The viewer is
            // disconnected and disposed before base.Close runs.
            if (_category == CategoryEnum.IDS)
                SettingsManager.GetIdsSettingByCamId(_cameraId.ObjectId.ToString()).SettingsChanged -= SettingsChanged;
            if (_category == CategoryEnum.OCS)
                SettingsManager.GetOcsSettingByCamId(_cameraId.ObjectId.ToString()).SettingsChanged -= SettingsChanged;
            _imageViewerControl.Disconnect();
            _imageViewerControl.Dispose();

            //Call base at the end
            base.Close();
        }

        #endregion
    }
}
