/*
 * Lets the user outline quadrilateral mask regions over a camera snapshot and choose an object
 * type, then writes both into that camera's intrusion detection settings. Saved mask points are
 * stored as fractions of the canvas size and are scaled to canvas pixels when drawn. Turning on
 * the draw toggle attaches the canvas mouse handlers. Each click adds a vertex, and every fourth
 * click closes a red polygon whose corners go into _points. Save turns _points back into
 * fractions, stores the pending object type, raises the settings change and then
 * BackToMainRequested.
 */
using Rallano.IDS.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Rallano.IDS.SettingsManagement;
using static Rallano.IDS.SettingsManagement.CameraSettingsBase;
using Rallano.IDS.SettingsManagement.IntrusionDetection;
using Point = System.Windows.Point;
using Image = System.Drawing.Image;
using Brushes = System.Windows.Media.Brushes;

namespace Rallano.IDS.Controls.IntrusionDetection
{
    /// <summary>
    /// Interaction logic for MaskIdsConfigControl.xaml
    /// </summary>
    public partial class MaskIdsConfigControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised after a successful save so the host can leave this screen.
        /// </summary>
        public EventHandler BackToMainRequested;

        /// <summary>
        /// FindIndex on this list gives the combo box index for the saved object type, so its order
        /// must match the order in which items are added to the combo.
        /// </summary>
        private readonly List<string> _ooiList = new List<string>
        {
            ObjectTypeToString(ObjectOfInterest.Person),
            ObjectTypeToString(ObjectOfInterest.Vehicle),
            ObjectTypeToString(ObjectOfInterest.PersonAndVehicle)
        };

        /// <summary>
        /// Vertices of the polygon being drawn; it is emptied as soon as four are collected.
        /// </summary>
        private readonly List<Point> _polylinePoints = new List<Point>();
        /// <summary>
        /// Corners of every finished polygon in canvas pixels, in groups of four; MaskPoints saves
        /// exactly these.
        /// </summary>
        private readonly List<Point> _points = new List<Point>();
        /// <summary>
        /// Once this many polygons are on the canvas, CheckToggleState switches drawing off.
        /// </summary>
        private readonly int _polygonMaxCount = 4;

        /// <summary>
        /// The camera's settings object from SettingsManager; Save edits it in place.
        /// </summary>
        private IntrusionDetectionSettings _idsSettinigs;

        /// <summary>
        /// Pending object type, written to the settings only on Save.
        /// </summary>
        private ObjectOfInterest _selectedObjectType;


        public MaskIdsConfigControl(CameraItem camera, Image image)
        {
            InitializeComponent();
            // The size must be set before Init, because SetBox scales saved fractions by it, e.g.
            // X 0.5 on a 640-wide canvas gives 320.
            _canvas.Width = SettingsManager.CanvasWidth;
            _canvas.Height = SettingsManager.CanvasHeight;
            _idsSettinigs = SettingsManager.IdsSettings[camera.Id];
            // Handlers are attached before Init, so the CheckToggleState calls there can fire
            // DrawToggle_Checked and enable drawing.
            drawToggle.Checked += DrawToggle_Checked;
            drawToggle.Unchecked += DrawToggle_Unchecked;
            clearButton.Click += ClearButton_Click;

            Init(image);

            CheckToggleState();

            DataContext = this;
        }

        public string ObjectClass { get; set; }

        /// <summary>
        /// Counts only Polygon children, meaning finished masks; any other canvas element is
        /// ignored.
        /// </summary>
        private int PolygonCount
        {
            get
            {
                var c = 0;
                foreach (var p in _canvas.Children)
                {
                    var s = p as Polygon;
                    if (s != null) c++;
                }

                return c;
            }
        }

        /// <summary>
        /// Three polygons turns the toggle on and returns true; four turns it off. Changing
        /// IsChecked raises Checked or Unchecked, which attach or detach the mouse handlers.
        /// </summary>
        private bool CheckToggleState()
        {
            if (PolygonCount < _polygonMaxCount)
                drawToggle.IsChecked = true;
            else
                drawToggle.IsChecked = false;

            return drawToggle.IsChecked.Value;
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            ClearCanvas();

            CheckToggleState();
        }

        private void ClearCanvas()
        {
            // Children is copied to an array first because removing items while enumerating the
            // live collection would throw.
            var arr = new UIElement[_canvas.Children.Count];
            _canvas.Children.CopyTo(arr, 0);

            foreach (var p in arr)
            {
                var poly = p as Polygon;
                if (poly != null) _canvas.Children.Remove(poly);
            }

            // Both point lists are emptied too, so _points stays in step with the polygons on the
            // canvas.
            _points.Clear();
            _polylinePoints.Clear();

            _polyline.Points.Clear();
            // A zero-length line hides the rubber-band preview.
            _line.X1 = 0;
            _line.Y1 = 0;
            _line.X2 = 0;
            _line.Y2 = 0;
        }

        private void DrawToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            _polylinePoints.Clear();
            _polyline.Points.Clear();

            _line.X1 = 0;
            _line.Y1 = 0;
            _line.X2 = 0;
            _line.Y2 = 0;

            _canvas.MouseLeftButtonDown -= _canvas_MouseLeftButtonDown;
            _canvas.MouseMove -= _canvas_MouseMove;
        }

        private void DrawToggle_Checked(object sender, RoutedEventArgs e)
        {
            // If the limit is already reached, CheckToggleState unchecks the toggle again and the
            // handlers are not attached.
            if (!CheckToggleState()) return;

            _canvas.MouseLeftButtonDown += _canvas_MouseLeftButtonDown;

            _canvas.MouseMove += _canvas_MouseMove;
        }

        private void _canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // No preview line is drawn until the first vertex exists.
            if (_polylinePoints.Count == 0) return;

            var pos = e.GetPosition(_canvas);
            var last = _polylinePoints[_polylinePoints.Count - 1];
            _canvas.Dispatcher.Invoke(() =>
            {
                _line.X1 = last.X;
                _line.Y1 = last.Y;
                _line.X2 = pos.X;
                _line.Y2 = pos.Y;
            }, DispatcherPriority.Render);
        }

        private void _canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(_canvas);
            _polylinePoints.Add(point);

            _canvas.Dispatcher.Invoke(() => { _polyline.Points.Add(point); }, DispatcherPriority.Render);

            // The fourth vertex closes the shape; its points go to both the new polygon and
            // _points, and then the preview is reset.
            if (_polylinePoints.Count == 4)
            {
                var drawingShape = new Polygon
                {
                    StrokeThickness = 1,
                    Stroke = Brushes.Red
                };

                foreach (var p in _polylinePoints)
                {
                    _points.Add(p);
                    drawingShape.Points.Add(p);
                }

                _polylinePoints.Clear();
                _polyline.Points.Clear();

                _canvas.Children.Add(drawingShape);

                // May switch drawing off if this polygon reached the limit.
                CheckToggleState();
            }
        }

        private void Init(Image image)
        {
            SetBox();

            // The System.Drawing image is converted to a WPF bitmap through a PNG stream. OnLoad
            // decodes it during EndInit, so the stream can be disposed afterwards.
            var bi = new BitmapImage();
            using (var ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                // Rewinds the stream so the decoder reads from its start.
                ms.Position = 0;

                bi.BeginInit();
                bi.StreamSource = ms;
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();
            }

            var imageBrush = new ImageBrush { ImageSource = bi };
            _canvas.Background = imageBrush;

            foreach (var ooi in _ooiList)
                ObjectSelectionCombo.Items.Add(ooi);
            // Setting SelectedIndex raises OnObjectSelected, which takes the saved type as the
            // current choice.
            SetObjectOfInterestSelectedItem();
        }

        /// <summary>
        /// Discards unsaved polygons and selection and redraws what the settings hold.
        /// </summary>
        public void SetSavedState()
        {
            ClearCanvas();

            SetBox();

            SetObjectOfInterestSelectedItem();

            CheckToggleState();
        }

        public void SetObjectOfInterestSelectedItem()
        {
            // If no entry matches, FindIndex returns -1, which clears the selection.
            ObjectSelectionCombo.SelectedIndex = _ooiList.FindIndex(p => p == ObjectTypeToString(_idsSettinigs.ObjectType));
            // This is assigned after SelectedIndex, because the selection handler also writes this
            // field.
            _selectedObjectType = _idsSettinigs.ObjectType;
        }

        public void SetBox()
        {
            var pp = _idsSettinigs.MaskBox;
            var poly = new PointCollection(4);

            // Saved fractions become pixels, e.g. (0.25, 0.5) on an 800×600 canvas gives (200,
            // 300). Every four points make one polygon.
            foreach (var p in pp)
            {
                var x = new Point(p.X * _canvas.Width, p.Y * _canvas.Height);
                _points.Add(x);
                poly.Add(x);

                if (poly.Count == 4)
                {
                    var polygon = new Polygon
                    {
                        StrokeThickness = 1,
                        Stroke = Brushes.Red,
                        Points = poly
                    };

                    _canvas.Children.Add(polygon);
                    // A fresh collection is needed because the previous one now belongs to the
                    // polygon just added.
                    poly = new PointCollection(4);
                }
            }

            CheckToggleState();
        }

        /// <summary>
        /// Reverses the scaling in SetBox, e.g. X 200 on an 800-wide canvas gives 0.25.
        /// </summary>
        public List<PerimeterPoint> MaskPoints()
        {
            var mp = new List<PerimeterPoint>();
            foreach (var p in _points)
            {
                var mpo = new PerimeterPoint(p.X / _canvas.Width, p.Y / _canvas.Height);
                mp.Add(mpo);
            }

            return mp;
        }

        private void OnSaveClicked(object sender, RoutedEventArgs e)
        {
            // Saving with no polygons is refused and the settings stay unchanged.
            if (PolygonCount == 0)
            {
                MessageBox.Show("Square count can't be 0", "Rallano plugin notification", MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return;
            }

            _idsSettinigs.MaskBox = MaskPoints();
            _idsSettinigs.ObjectType = _selectedObjectType;
            // Listeners are notified only after both the mask and the object type are written.
            _idsSettinigs.InvokeSettingsChanged();

            BackToMainRequested?.Invoke(this, EventArgs.Empty);
        }

        private void OnObjectSelected(object sender, SelectionChangedEventArgs e)
        {
            // Runs whenever the combo selection changes, including when it is set in code.
            ObjectClass = (sender as ComboBox).SelectedItem as string;
            // The choice reaches the settings only on Save, so SetSavedState can restore the
            // saved one.
            _selectedObjectType = StringToObjectType(ObjectClass);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, the caller's member name becomes the property name.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
