/*
 * Hosts one camera view model and builds its configuration view from a single live frame.
 * Construction finds the platform camera with the same name and starts a JPEG live source at 1
 * frame per second. The first content event decodes the frame, creates a CameraConfigurationView
 * on the UI thread and then closes the source. The settings button shows that view in one reusable
 * window. Saving sends the configuration to the backend and closes the window. Closing marks the
 * view as saved and detaches it. Until a view exists, the button only shows a warning.
 */
namespace Rallano.IDS.Controls.Shared {
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	using VideoOS.Platform;
	using VideoOS.Platform.Live;

	using Rallano.IDS.AlarmManagement;
	using Rallano.IDS.Controls.IntrusionDetection;
	using Rallano.IDS.Controls.OccupancyCounting;

	using Image = System.Drawing.Image;

	/// <summary>
	/// Interaction logic for ConfigurableCameraControl.xaml
	/// </summary>
	public partial class ConfigurableCameraControl : UserControl {
		private ConfigurableCameraViewModelBase _vm;
		private Window _settingsWindow;
		/// <summary>
		/// Stays null when no platform camera matches by name or the first live frame was empty.
		/// </summary>
		private CameraConfigurationView _camConfigView;
		private JPEGLiveSource _jpegSource;

		public ConfigurableCameraControl(ConfigurableCameraViewModelBase vm) {
			this.InitializeComponent();

			this._vm = vm;

			this.InitJpegSource();
			this.DataContext = this._vm;
		}

		private void OnSettingsButton_Click(object sender, RoutedEventArgs e) {
			// Reached before the first frame has arrived, or when no frame will arrive at all.
			if (this._camConfigView == null) {
				MessageBox.Show("Cannot connect to the camera",
					"Rallano plugin notification",
					MessageBoxButton.OK,
					MessageBoxImage.Warning);

				e.Handled = true;
				return;
			}

			if (this._settingsWindow == null) {
				this._settingsWindow = new Window {
					Content = this._camConfigView,
					Title = this._vm.Camera.Name + " (Configuration)",
					Width = 800,
					Height = 450,
					WindowStartupLocation = WindowStartupLocation.CenterScreen
				};
				// A closed WPF Window cannot be shown again, so this handler clears the field and
				// the next click builds a fresh window.
				this._settingsWindow.Closed += this.OnSettingsWindowClosed;
			}

			// An already open window is brought to the front instead of opening a second one.
			if (this._settingsWindow.IsVisible) {
				this._settingsWindow.Activate();
			}
			else {
				this._settingsWindow.Show();
			}

			e.Handled = true;
		}

		private void OnSaveConfigRequested(object sender, EventArgs e) {
			this._vm.SendCameraConfigToBanckend();
			// Closing raises Closed, so OnSettingsWindowClosed runs after the configuration was
			// sent.
			this._settingsWindow.Close();
		}

		private void OnDockPanel_Click(object sender, MouseButtonEventArgs e) {
			// The view model raises CameraSelected; other view models subscribed through
			// OnAnotherCameraSelected then deselect themselves.
			this._vm.IsSelected = true;
		}

		private void OnAlarmButton_Click(object sender, MouseButtonEventArgs e) {
			// Marked handled so ancestor elements do not also react to this click.
			e.Handled = true;
			MessageBox.Show("Alarm Config Window");
		}

		private void OnSettingsWindowClosed(object sender, EventArgs e) {
			// The view is reset before the window lets go of it.
			this._camConfigView.SetSavedState();

			// The closed window gives up the view, so the next window can host it.
			this._settingsWindow.Content = null;
			this._settingsWindow = null;
		}

		private void InitJpegSource() {

			var cameraList = new SdkUtils().CameraList();

			// Matches by display name; with duplicate names the first match wins, and with none no
			// live source is created.
			var sdkCameraItem = cameraList.FirstOrDefault(p => p.Name == this._vm.Camera.Name);
			if (sdkCameraItem != null) {
				this._jpegSource = new JPEGLiveSource(sdkCameraItem) {
					Width = 1920,
					Height = 1080
				};
				this._jpegSource.SetWidthHeight();
				this._jpegSource.LiveModeStart = true;

				this._jpegSource.SetKeepAspectRatio(true, true);
				this._jpegSource.StreamSelectionParams.SetStreamAdaptiveResolution(1920, 1080);
				// Only one frame is used, so a low rate is enough.
				this._jpegSource.FPS = 1;

				this._jpegSource.Init();
				// The handler is attached after Init; see ProcessImage for why it fires just once.
				this._jpegSource.LiveContentEvent += ProcessImage;
			}
		}

		/// <summary>
		/// Unsubscribes and closes the source on its first call, whatever the event held. An event
		/// without content therefore leaves _camConfigView null for good.
		/// </summary>
		private void ProcessImage(object sender, EventArgs e) {

			if (e is LiveContentEventArgs a && sender is JPEGLiveSource jpegSource) {

				if (a.LiveContent != null) {
					if (a.LiveContent.Content.Length > 0) {
						// A bitmap of its own, which outlives the decoding stream.
						this.InitCameraConfigurationView(Helpers.ImageHelper.ImageFromBytes(a.LiveContent.Content));
					}
				}
			}

			if (this._jpegSource != null) {
				this._jpegSource.LiveContentEvent -= this.ProcessImage;
				this._jpegSource.Close();
			}
		}

		private void InitCameraConfigurationView(Image image) {
			// WPF controls must be created on the dispatcher thread, so construction goes through
			// Dispatcher.Invoke, which waits until it finishes. Only these two view model types
			// produce a view; any other leaves it null.
			if (this._vm is ConfigurableOcsCameraVM) {
				Application.Current.Dispatcher.Invoke(() => {
					this._camConfigView = new CameraConfigurationView(this._vm.Camera, typeof(ConfigurableOcsCameraVM), image);
					this._camConfigView.SaveConfigRequested += this.OnSaveConfigRequested;
				});
			}
			if (this._vm is ConfigurableIdsCameraVM) {
				Application.Current.Dispatcher.Invoke(() => {
					this._camConfigView = new CameraConfigurationView(this._vm.Camera, typeof(ConfigurableIdsCameraVM), image);
					this._camConfigView.SaveConfigRequested += this.OnSaveConfigRequested;
				});

			}
		}

		private void OnRefreshButton_Click(object sender, MouseButtonEventArgs e) {
			// The result comes back through IsRtspAvailable when the RTSP check raises
			// CamerasChecked.
			this._vm.CheckRtsp();
			e.Handled = true;
		}

		#region PropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged([CallerMemberName] string prop = "") {
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
		}

		#endregion PropertyChanged

	}
}
