/*
 * Builds an alarm-monitoring tab around a TabViewModelBase: a camera list, add and remove buttons
 * and a general settings area, plus live view, metadata and alarm panels for one selected camera.
 * Camera tiles and the add button both route into CameraItemSelected, which records the choice on
 * the view model and replaces the three detail panels. Removing a camera asks for confirmation,
 * deletes it from the backend and the database, then selects the next active camera or falls back
 * to an alarm view for no camera.
 */
using VideoOS.Platform.Client;
using Rallano.IDS.Controls.Shared;
using System.Windows;
using System.Linq;
using Rallano.IDS.Controls;

namespace Rallano.IDS.AlarmControls
{
    /// <summary>
    /// Interaction logic for TabControl.xaml
    /// </summary>
    public partial class TabControl : ViewItemWpfUserControl
    {
        /// <summary>
        /// Shared by every handler; its SelectedCameraViewModel holds the current selection that
        /// RemoveSelected acts on.
        /// </summary>
        private readonly TabViewModelBase _viewModel;

        public TabControl(TabViewModelBase viewModel)
        {
            // Must run first so the named panels from the XAML exist before the Init methods add
            // children to them.
            InitializeComponent();

            _viewModel = viewModel;
            DataContext = _viewModel;

            InitAll();
        }

        private void InitAll()
        {
            InitCameras();
            InitAddButtonControl();
            InitRemoveButtonControl();
            InitGeneralSettings();

            // FirstOrDefault yields null when no camera is active, and a null sender then shows
            // the alarm view for no camera.
            var cameraViewModel = _viewModel.GetConfigurableCameraViewModels().FirstOrDefault(p => p.IsActive);

            CameraItemSelected(cameraViewModel, System.EventArgs.Empty);
        }

        /// <summary>
        /// Serves both tile clicks and newly added cameras, with the camera view model as sender. A
        /// null sender only adds the no-camera alarm view; any other sender that is not a
        /// ConfigurableCameraViewModelBase changes nothing.
        /// </summary>
        private void CameraItemSelected(object sender, System.EventArgs e)
        {
            if (sender == null)
            {
                AlarmsPanel.Children.Add(_viewModel.GetAlarmViewByCameraId(null));
            }

            if (sender is ConfigurableCameraViewModelBase agentModel)
            {
                _viewModel.SelectedCameraViewModel = agentModel;
                _viewModel.SelectedCameraViewModel.IsSelected = true;
                _viewModel.SelectedCameraViewModel.NotificationVisible = false;

                // Clearing all three panels first leaves only the newly selected camera's views on
                // screen.
                CameraInfoViewPanel.Children.Clear();
                CameraViewPanel.Children.Clear();
                AlarmsPanel.Children.Clear();

                CameraViewPanel.Children.Add(_viewModel.GetLiveViewControlByCameraId(agentModel.Camera.Id));
                CameraInfoViewPanel.Children.Add(_viewModel.GetCameraMetadataInfoControlByCameraId(agentModel.Camera.Id));
                AlarmsPanel.Children.Add(_viewModel.GetAlarmViewByCameraId(agentModel.Camera.Id));
            }
        }

        private void RemoveSelected(object sender, System.EventArgs e)
        {
            if (_viewModel.SelectedCameraViewModel == null) return;

            var result = MessageBox.Show($"You want to delete camera {_viewModel.SelectedCameraViewModel.Camera.Name} from the list", "Are you sure?", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result != MessageBoxResult.Yes) return;

            // Runs while SelectedCameraViewModel still refers to the camera being removed; the
            // selection moves only afterwards.
            _viewModel.RemoveCameraFromBackend();

            // The database record is keyed by Camera.Uid, while the view lookups in
            // CameraItemSelected use Camera.Id.
            _viewModel.RemoveCameraConfigFromDatabase(_viewModel.SelectedCameraViewModel.Camera.Uid);

            // Clearing IsActive makes the loop below skip this camera when it picks a replacement.
            _viewModel.SelectedCameraViewModel.IsActive = false;
            _viewModel.SelectedCameraViewModel.Camera.IsChecked = false;

            // Stays true only when the loop finds no active camera to select.
            bool anyActiveExists = true;

            // Select any existing camera
            foreach (var cameraControl in _viewModel.GetConfigurableCameraViewModels())
            {
                if (cameraControl.IsActive)
                {
                    CameraItemSelected(cameraControl, System.EventArgs.Empty);
                    anyActiveExists = false;
                    break;
                }
            }

            if (anyActiveExists)
            { 
                // No camera is selected any more, so a second remove does nothing.
                _viewModel.SelectedCameraViewModel = null;
                CameraInfoViewPanel.Children.Clear();
                CameraViewPanel.Children.Clear();
                AlarmsPanel.Children.Clear();

                AlarmsPanel.Children.Add(_viewModel.GetAlarmViewByCameraId(null));
            }
        }

        private void InitCameras()
        {
            var cameraViewModels = _viewModel.GetConfigurableCameraViewModels();

            foreach (var cameraViewModel in cameraViewModels)
            {
                // Every camera tile reports clicks through the same handler, with its view model
                // as sender.
                cameraViewModel.CameraSelected += CameraItemSelected;
                CameraPanel.Children.Add(_viewModel.CreateConfigurableCameraControl(cameraViewModel));
            }
        }

        private void InitAddButtonControl()
        {
            var addNewCameraControl = _viewModel.CreateAddButtonControl();

            // A newly added camera is selected right away through the same handler.
            addNewCameraControl.SingleCameraAdded += CameraItemSelected;

            CameraSelectionPanel.Children.Add(addNewCameraControl);
        }

        private void InitRemoveButtonControl()
        {
           var removeSelectedCameraControl = _viewModel.CreateRemoveButtonControl();

            removeSelectedCameraControl.OnRemoveSelection += RemoveSelected;

            CameraSelectionPanel.Children.Add(removeSelectedCameraControl);
        }

        private void InitGeneralSettings()
        {
            GeneralSettingsPanel.Children.Add(_viewModel.CreateGeneralSettingsControl());
        }

        public override void Init()
        {
            // The service is initialised before the RTSP check runs over all cameras, and the base
            // Init follows both.
            _viewModel.InitService();
            _viewModel.CheckRtspForAllCameras();

            base.Init();
        }
    }
}
