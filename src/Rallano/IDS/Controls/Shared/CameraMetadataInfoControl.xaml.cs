/*
 * Shows one camera's name, id, alert threshold and new-alert count in a control that binds to
 * itself, and raises PropertyChanged only when a value really changes. The constructor subscribes
 * to the general settings' ThresholdsChanged event. Each raise copies
 * OcsSettings.Default.WarningThreshold into AlertThreshold. The caller decides at construction
 * whether the alarm threshold panel is shown.
 */
namespace Rallano.IDS.Controls.Shared {
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Controls;

	using Rallano.IDS.SettingsManagement;

	/// <summary>
	/// Interaction logic for CameraMetadataInfoControl.xaml
	/// </summary>
	public partial class CameraMetadataInfoControl : UserControl, INotifyPropertyChanged {
		#region Constructors

		public CameraMetadataInfoControl(bool isAlarmThresholdVisible) {

			// Nothing in the constructor sets AlertThreshold, so it stays 0 until the first
			// ThresholdsChanged is raised after this control exists.
			SettingsManager.OcsGeneralSettings.ThresholdsChanged += OnThresholdsChanged;

			this.InitializeComponent();

			if (!isAlarmThresholdVisible) {
				// Collapsed, not Hidden, so the panel also gives up its layout space.
				this.AlarmThresholdPanel.Visibility = Visibility.Collapsed;
			}

			this.DataContext = this;
		}

		#endregion Constructors

		#region Properties

		private string _cameraName;

		public string CameraName {
			get => this._cameraName;
			set {
				// For strings, != compares text, not references, so assigning equal text raises no
				// notification.
				if (value != this._cameraName) {
					this._cameraName = value;
					this.OnPropertyChanged();
				}
			}
		}

		private string _cameraId;

		public string CameraId {
			get => this._cameraId;
			set {
				if (value != this._cameraId) {
					this._cameraId = value;
					this.OnPropertyChanged();
				}
			}
		}

		private int _alertThreshold;

		public int AlertThreshold {
			get => this._alertThreshold;
			set {
				if (value != this._alertThreshold) {
					this._alertThreshold = value;
					this.OnPropertyChanged();
				}
			}
		}

		private int _newAlertsCount;

		public int NewAlertsCount {
			get => this._newAlertsCount;
			set {
				if (value != this._newAlertsCount) {
					this._newAlertsCount = value;
					this.OnPropertyChanged();
				}
			}
		}

		#endregion Properties

		#region Methods

		private void OnThresholdsChanged(object sender, System.EventArgs e) {
			// Ignores sender and arguments and rereads the setting. The setter's equality check
			// suppresses a notification when the threshold did not actually change.
			this.AlertThreshold = OcsSettings.Default.WarningThreshold;
		}

		#endregion Methods

		#region INotifyPropertyChanged Implementation

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills prop with the calling member's name, so a set of NewAlertsCount
		/// raises PropertyChanged with "NewAlertsCount".
		/// </summary>
		public void OnPropertyChanged([CallerMemberName] string prop = "") {
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
		}

		#endregion INotifyPropertyChanged Implementation

	}
}
