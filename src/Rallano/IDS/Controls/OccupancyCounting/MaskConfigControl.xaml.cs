/*
 * Lets the user draw a four-point box and a two-point line over a camera snapshot, then saves both
 * as coordinates relative to the canvas size, along with the chosen object type, into that
 * camera's occupancy-counting settings. Each toggle attaches its own mouse handlers to the canvas.
 * Clicks collect into a point list while a preview follows the cursor, and once enough points
 * exist the shape is committed and CheckToggleState turns the toggle off. Whether _polygon or
 * _line is a child of _canvas is the shared state that says a shape exists. Saving writes line,
 * box and type, then raises the settings-changed and BackToMainRequested notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Rallano.IDS.Common;
using Rallano.IDS.Models;
using Rallano.IDS.SettingsManagement;
using Rallano.IDS.SettingsManagement.OccupancyCounting;

namespace Rallano.IDS.Controls.OccupancyCounting
{
    /// <summary>
    /// Interaction logic for MaskConfigControl.xaml
    /// </summary>
    public partial class MaskConfigControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only after a successful save.
        /// </summary>
        public EventHandler BackToMainRequested;

        /// <summary>
        /// Settings for this camera, looked up by camera id; they are changed only in
        /// OnSaveClicked.
        /// </summary>
        private OccupancyCountingSettings _ocsSettinigs;
        /// <summary>
        /// Object type picked in the combo, held until save.
        /// </summary>
        private CameraSettingsBase.ObjectOfInterest _selectedObjectType;
        /// <summary>
        /// The committed box; being in _canvas.Children is what marks a box as present.
        /// </summary>
        private readonly Polygon _polygon;
        /// <summary>
        /// The counting line; it joins the canvas on the first click, so being on the canvas alone
        /// does not mean it is finished.
        /// </summary>
        private readonly Line _line;
        public string ObjectClass { get; set; }
        public string IconLine => System.IO.Path.Combine(Constants.ResourcePath, "line.png");


        /// <summary>
        /// Combo entries in this fixed order; SetObjectOfInterestSelectedItem finds the stored
        /// type's index here.
        /// </summary>
        private List<string> _ooiList = new List<string>()
            { CameraSettingsBase.ObjectTypeToString(CameraSettingsBase.ObjectOfInterest.Person),
                CameraSettingsBase.ObjectTypeToString(CameraSettingsBase.ObjectOfInterest.Vehicle),
                CameraSettingsBase.ObjectTypeToString(CameraSettingsBase.ObjectOfInterest.PersonAndVehicle)
            };

        /* Drawing box */
        private readonly List<Point> _boxPolylinePoints = new List<Point>();

        /* Drawing line */
        private readonly List<Point> _linePolylinePoints = new List<Point>();

        public MaskConfigControl(CameraItem camera, System.Drawing.Image image)
        {
            InitializeComponent();
            _polygon = new System.Windows.Shapes.Polygon()
            {
                Stroke = Brushes.White,
                StrokeThickness = 1
            };

            _line = new System.Windows.Shapes.Line()
            {
                Stroke = Brushes.Red,
                StrokeThickness = 1
            };

            // Must be set before Init, because SetLine and SetBox scale stored fractions by the
            // canvas width and height.
            _canvas.Width = SettingsManager.CanvasWidth;
            _canvas.Height = SettingsManager.CanvasHeight;

            _ocsSettinigs = SettingsManager.OcsSettings[camera.Id];

            polygonDrawToggle.Checked += PolygonDrawToggle_Checked;
            polygonDrawToggle.Unchecked += PolygonDrawToggle_Unchecked;

            lineDrawToggle.Checked += LineDrawToggle_Checked;
            lineDrawToggle.Unchecked += LineDrawToggle_Unchecked;

            clearButton.Click += ClearButton_Click;

            // Loading saved shapes first lets CheckToggleState switch off the toggle of any shape
            // that already exists.
            Init(image);
            CheckToggleState();

            // Makes this control the binding source for its own properties.
            DataContext = this;
        }

        /// <summary>
        /// Drawing is refused while any line is on the canvas, finished or half-drawn; Clear must
        /// remove it first.
        /// </summary>
        private void LineDrawToggle_Checked(object sender, RoutedEventArgs e)
        {
            if (_canvas.Children.Contains(_line))
            {
                lineDrawToggle.IsChecked = false;
                return;
            }

            // Unchecking the other toggle runs its Unchecked handler, which detaches the polygon
            // handlers and drops a partial box.
            polygonDrawToggle.IsChecked = false;

            // Each Checked adds these handlers and LineDrawToggle_Unchecked removes them, so the
            // two stay paired.
            _canvas.MouseLeftButtonDown += _canvas_Line_MouseLeftButtonDown;
            _canvas.MouseMove += _canvas_Line_MouseMove;
        }

        private void PolygonDrawToggle_Checked(object sender, RoutedEventArgs e)
        {
            if (_canvas.Children.Contains(_polygon))
            {
                polygonDrawToggle.IsChecked = false;
                return;
            }

            lineDrawToggle.IsChecked = false;

            _canvas.MouseLeftButtonDown += _canvas_Polygon_MouseLeftButtonDown;
            _canvas.MouseMove += _canvas_Polygon_MouseMove;
        }

        private void LineDrawToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            // A count of one means a half-drawn line, which is thrown away; a finished line has
            // count zero and stays.
            if (_linePolylinePoints.Count == 1)
            {
                _line.X1 = 0;
                _line.Y1 = 0;
                _line.X2 = 0;
                _line.Y2 = 0;
                _canvas.Children.Remove(_line);
                _linePolylinePoints.Clear();
            }

            _canvas.MouseLeftButtonDown -= _canvas_Line_MouseLeftButtonDown;
            _canvas.MouseMove -= _canvas_Line_MouseMove;
        }

        /// <summary>
        /// Drops only the unfinished clicks and the preview; an already committed _polygon is kept.
        /// </summary>
        private void PolygonDrawToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            _boxPolylinePoints.Clear();
            _squarePolyline.Points.Clear();
            _squareLine.X1 = 0;
            _squareLine.Y1 = 0;
            _squareLine.X2 = 0;
            _squareLine.Y2 = 0;

            _canvas.MouseLeftButtonDown -= _canvas_Polygon_MouseLeftButtonDown;
            _canvas.MouseMove -= _canvas_Polygon_MouseMove;
        }

        /// <summary>
        /// After a shape is completed its toggle is on and the shape is on the canvas, so the
        /// toggle is turned off here, which fires the Unchecked handler.
        /// </summary>
        private void CheckToggleState()
        {
            if (_canvas.Children.Contains(_line))
            {
                lineDrawToggle.IsChecked = false;
            }

            if (_canvas.Children.Contains(_polygon))
            {
                polygonDrawToggle.IsChecked = false;
            }

            // Reads IsChecked with .Value, assuming neither toggle is in the null (indeterminate)
            // state.
            if (lineDrawToggle.IsChecked.Value && polygonDrawToggle.IsChecked.Value)
            {
                lineDrawToggle.IsChecked = false;
                polygonDrawToggle.IsChecked = false;
            }
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            ClearCanvas();
            CheckToggleState();
        }

        /// <summary>
        /// Removes both shapes and resets all points and previews; it leaves the toggles alone, so
        /// callers follow with CheckToggleState.
        /// </summary>
        private void ClearCanvas()
        {
            _canvas.Children.Remove(_line);
            _canvas.Children.Remove(_polygon);

            _polygon.Points.Clear();

            _boxPolylinePoints.Clear();
            _squarePolyline.Points.Clear();

            _linePolylinePoints.Clear();

            _line.X1 = 0;
            _line.Y1 = 0;
            _line.X2 = 0;
            _line.Y2 = 0;

            _squareLine.X1 = 0;
            _squareLine.Y1 = 0;
            _squareLine.X2 = 0;
            _squareLine.Y2 = 0;
        }

        private void _canvas_Line_MouseMove(object sender, MouseEventArgs e)
        {
            // Nothing to preview before the first click.
            if (_linePolylinePoints.Count == 0)
                return;

            Point currentMousePoint = e.GetPosition(_canvas);
            Point lastClickedPoint = _linePolylinePoints[_linePolylinePoints.Count - 1];
            // Called on the UI thread, so Invoke runs the update at once.
            _canvas.Dispatcher.Invoke(() =>
            {
                _line.X1 = lastClickedPoint.X;
                _line.Y1 = lastClickedPoint.Y;
                _line.X2 = currentMousePoint.X;
                _line.Y2 = currentMousePoint.Y;
            }, DispatcherPriority.Render);
        }

        /// <summary>
        /// First click adds a zero-length line at the point; the second sets the end point.
        /// </summary>
        private void _canvas_Line_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(_canvas);

            _linePolylinePoints.Add(point);

            if (_linePolylinePoints.Count == 1)
            {
                _line.X1 = _linePolylinePoints[0].X;
                _line.Y1 = _linePolylinePoints[0].Y;
                _line.X2 = _linePolylinePoints[0].X;
                _line.Y2 = _linePolylinePoints[0].Y;

                _canvas.Children.Add(_line);
            }

            if (_linePolylinePoints.Count == 2)
            {
                _line.X1 = _linePolylinePoints[0].X;
                _line.Y1 = _linePolylinePoints[0].Y;
                _line.X2 = _linePolylinePoints[1].X;
                _line.Y2 = _linePolylinePoints[1].Y;

                // Emptying the list marks the line as finished, which OnSaveClicked and
                // LineDrawToggle_Unchecked rely on.
                _linePolylinePoints.Clear();

                CheckToggleState();
            }
        }

        private void _canvas_Polygon_MouseMove(object sender, MouseEventArgs e)
        {
            if (_boxPolylinePoints.Count == 0)
                return;

            Point currentMousePoint = e.GetPosition(_canvas);
            Point lastClickedPoint = _boxPolylinePoints[_boxPolylinePoints.Count - 1];
            _canvas.Dispatcher.Invoke(() =>
            {
                _squareLine.X1 = lastClickedPoint.X;
                _squareLine.Y1 = lastClickedPoint.Y;
                _squareLine.X2 = currentMousePoint.X;
                _squareLine.Y2 = currentMousePoint.Y;
            }, DispatcherPriority.Render);
        }

        /// <summary>
        /// Every click extends the preview polyline; the fourth click copies all four points into
        /// _polygon, clears the preview and commits the box.
        /// </summary>
        private void _canvas_Polygon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(_canvas);

            _boxPolylinePoints.Add(point);
            _canvas.Dispatcher.Invoke(() =>
            {
                _squarePolyline.Points.Add(point);
            }, DispatcherPriority.Render);

            // Example: clicks A, B, C, D give a polygon A-B-C-D that WPF closes back to A.
            if (_boxPolylinePoints.Count == 4)
            {
                foreach (Point x in _boxPolylinePoints)
                {
                    _polygon.Points.Add(x);
                }

                _boxPolylinePoints.Clear();
                _squarePolyline.Points.Clear();
                _canvas.Children.Add(_polygon);
                CheckToggleState();
            }
        }

        /// <summary>
        /// Draws the saved line and box, then turns the System.Drawing image into a WPF bitmap
        /// through a PNG stream to use as the canvas background.
        /// </summary>
        private void Init(System.Drawing.Image image)
        {
            SetLine();
            SetBox();

            var bi = new BitmapImage();
            using (var ms = new MemoryStream())
            {
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;

                bi.BeginInit();
                bi.StreamSource = ms;
                // OnLoad reads the whole stream during EndInit, so disposing the stream afterwards
                // is fine.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();
            }
            var brush = new ImageBrush
            {
                ImageSource = bi
            };
            _canvas.Background = brush;

            foreach (var x in _ooiList)
            {
                ObjectSelectionCombo.Items.Add(x);
            }

            SetObjectOfInterestSelectedItem();
        }

        public void SetObjectOfInterestSelectedItem()
        {
            // If the stored type is not in _ooiList, FindIndex gives -1 and the combo has no
            // selection.
            ObjectSelectionCombo.SelectedIndex = _ooiList.FindIndex(p => p == CameraSettingsBase.ObjectTypeToString(_ocsSettinigs.ObjectType));
            _selectedObjectType = _ocsSettinigs.ObjectType;
        }

        /// <summary>
        /// Returns the control to the stored settings and drops any unsaved drawing or type choice.
        /// </summary>
        public void SetSavedState()
        {
            ClearCanvas();
            SetBox();
            SetLine();
            SetObjectOfInterestSelectedItem();
            CheckToggleState();
        }

        /// <summary>
        /// Stored coordinates are fractions of the canvas; for example (0.25, 0.5) on an 800×600
        /// canvas becomes (200, 300).
        /// </summary>
        public void SetLine()
        {
            List<PerimeterPoint> line = _ocsSettinigs.MaskLine;
            // Any stored count other than two draws no line.
            if (line.Count == 2)
            {
                _line.X1 = line[0].X * _canvas.Width;
                _line.Y1 = line[0].Y * _canvas.Height;
                _line.X2 = line[1].X * _canvas.Width;
                _line.Y2 = line[1].Y * _canvas.Height;
                _canvas.Children.Add(_line);
            }
        }

        public void SetBox()
        {
            List<PerimeterPoint> board = _ocsSettinigs.MaskBox;
            // Only exactly four stored points make a box; otherwise the canvas stays without one.
            if (board.Count == 4)
            {
                _polygon.Points.Clear();
                foreach (PerimeterPoint p in board)
                {
                    var point = new System.Windows.Point(p.X * _canvas.Width, p.Y * _canvas.Height);
                    _polygon.Points.Add(point);
                }

                _canvas.Children.Add(_polygon);
            }
        }

        /// <summary>
        /// Reverse of SetLine; (200, 300) on 800×600 gives back (0.25, 0.5). If no line was drawn,
        /// both points come out as zeros.
        /// </summary>
        public List<PerimeterPoint> LinePoints()
        {
            PerimeterPoint p1 = new PerimeterPoint(_line.X1 / _canvas.Width, _line.Y1 / _canvas.Height);
            PerimeterPoint p2 = new PerimeterPoint(_line.X2 / _canvas.Width, _line.Y2 / _canvas.Height);
            return new List<PerimeterPoint>() { p1, p2 };
        }

        /// <summary>
        /// Gives an empty list when _polygon has no points.
        /// </summary>
        public List<PerimeterPoint> MaskPoints()
        {
            List<PerimeterPoint> perimeterPoints = new List<PerimeterPoint>();
            foreach (var p in _polygon.Points)
            {
                PerimeterPoint pp = new PerimeterPoint(p.X / _canvas.Width, p.Y / _canvas.Height);
                perimeterPoints.Add(pp);
            }
            return perimeterPoints;
        }

        private void OnSaveClicked(object sender, RoutedEventArgs e)
        {
            // Both a box and a finished line must be present. A half-drawn line is on the canvas
            // too, with its first point still pending.
            if (!_canvas.Children.Contains(_polygon) || !_canvas.Children.Contains(_line) || _linePolylinePoints.Count != 0)
            {
                MessageBox.Show(
                    "Can't save without a square or line",
                    "Rallano plugin notification",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                return;
            }

            // All three values are assigned before the change is announced, so listeners see a
            // complete update.
            _ocsSettinigs.MaskLine = LinePoints();
            _ocsSettinigs.MaskBox = MaskPoints();

            _ocsSettinigs.ObjectType = _selectedObjectType;

            _ocsSettinigs.InvokeSettingsChanged();

            // Only reached after the settings are stored.
            BackToMainRequested?.Invoke(this, EventArgs.Empty);
        }

        private void OnObjectSelected(object sender, SelectionChangedEventArgs e)
        {
            // Only records the choice; the settings take it on save.
            ObjectClass = (sender as ComboBox).SelectedItem as string;
            _selectedObjectType = CameraSettingsBase.StringToObjectType(ObjectClass);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in prop with the name of the calling member.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
