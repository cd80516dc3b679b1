/*
 * Serves as the abstract base for camera view models, carrying active, selected, RTSP and
 * notification state plus icon paths. Subclasses supply the backend calls. Setting IsActive writes
 * the new value to the camera's settings from SettingsManager and raises their IsActiveChanged
 * event before notifying bindings. IsSelected raises CameraSelected only when it becomes true, and
 * OnAnotherCameraSelected lets peers clear their own selection in response. CheckRtsp starts a
 * check whose CamerasChecked event sets IsRtspAvailable.
 */
namespace Rallano.IDS.Controls.Shared {
	using System;
	using System.IO;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;

	using Rallano.IDS.Common;
	using Rallano.IDS.Models;
	using Rallano.IDS.Interfaces;
	using Rallano.IDS.Models.DTOs.Api;
	using Rallano.IDS.Plugin;
	using Rallano.IDS.ConnectionManagement;
	using Rallano.IDS.AlarmManagement;

	using VideoOS.Platform;
	using Rallano.IDS.Models.DTOs.Api.Payloads;
	using Rallano.IDS.SettingsManagement;

	public abstract class ConfigurableCameraViewModelBase : INotifyPropertyChanged {
		private bool _isSelected;
		/// <summary>
		/// Starts true without touching settings, because the setter only writes on a change.
		/// </summary>
		private bool _isActive = true;
		private bool _isRtspAvailable;
		private bool _notificationVisible;

		public event EventHandler CameraSelected;

		public abstract void RemoveCameraFromBackend();
		public abstract ApiResponseModel<AddCameraPayload> SendCameraToBackend();
		public abstract void UpdateBackendCameraId(AddCameraPayload payload);
		public abstract void SendCameraConfigToBanckend();

		public bool IsActive {
			get {
				return this._isActive;
			}
			set {
				if (value != this._isActive) {
					this._isActive = value;

					// If no settings are found for this view model, the next line throws.
					var settings = SettingsManager.GetCameraSettingsByVM(this);
					settings.IsActive = this._isActive;
					// Settings are updated before PropertyChanged, so IsActiveChanged handlers
					// already see the new value.
					settings.InvokeIsActiveChanged();

					this.OnPropertyChanged();

				}
			}
		}

		public bool IsSelected {
			get {
				return this._isSelected;
			}
			set {
				if (value != this._isSelected) {
					this._isSelected = value;
					this.OnPropertyChanged();
					// Deselecting raises no CameraSelected, so peers setting each other to false
					// do not start a chain of events.
					if (value) {
						this.CameraSelected?.Invoke(this, EventArgs.Empty);
					}
				}
			}
		}

		public bool IsRtspAvailable {
			get {
				return this._isRtspAvailable;
			}
			set {
				if (value != this._isRtspAvailable) {
					this._isRtspAvailable = value;
					this.OnPropertyChanged();
				}
			}
		}

		public bool NotificationVisible {
			get {
				return this._notificationVisible;
			}
			set {
				if (value != this._notificationVisible) {
					this._notificationVisible = value;
					this.OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Recomputed on every read from the resource folder.
		/// </summary>
		public string IconSettings {
			get => Path.Combine(Constants.ResourcePath, "settings.png");
		}

		public string IconSettingsHover {
			get => Path.Combine(Constants.ResourcePath, "settings_hover.png");
		}

		public string IconRefresh {
			get => Path.Combine(Constants.ResourcePath, "refresh.png");
		}

		public string IconRefreshHover {
			get => Path.Combine(Constants.ResourcePath, "refresh_hover.png");
		}

		public string IconNotification {
			get => Path.Combine(Constants.ResourcePath, "notification.png");
		}

		public CameraItem Camera {
			get; private set;
		}

		public Item SdkCameraItem { get; set; }


		public ConfigurableCameraViewModelBase(CameraItem camera) {

			this.Camera = camera;
		}

		public void CheckRtsp() {
			// A new connection is created per call, each with its own subscription to this view
			// model's handler.
			var rtspConnection = new RtspConnection();
			rtspConnection.CamerasChecked += this.OnCamerasChecked;

			rtspConnection.CheckForCameras(this.Camera);
		}

		private void OnCamerasChecked(object sender, EventArgs e) {
			if (sender is RtspConnection rtsp) {
				// One checked camera means available and zero means not; any other count, such as
				// 2, leaves the value as it was.
				if (rtsp.CheckedCamerasCount == 1) {
					this.IsRtspAvailable = true;
				}

				if (rtsp.CheckedCamerasCount == 0) {
					this.IsRtspAvailable = false;
				}
			}
		}
		public void OnAnotherCameraSelected(object sender, EventArgs e) {
			// Compared by reference: only a different view model's selection clears this one.
			if (sender is ConfigurableCameraViewModelBase cameravm) {
				// Is the selected event from another camera
				// -> hide the camera configuration
				if (cameravm != this) {
					this.IsSelected = false;
				}
			}
		}

		#region INotifyPropertyChanged Implementation

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged([CallerMemberName] string prop = "") {
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
		}

		#endregion INotifyPropertyChanged Implementation

	}
}
