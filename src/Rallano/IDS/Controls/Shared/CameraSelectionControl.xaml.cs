/*
 * Lists every camera whose view model is inactive and raises SaveChangesRequested when the save
 * handler runs.
 */
namespace Rallano.IDS.Controls.Shared {
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Windows;
	using System.Windows.Controls;

	using Rallano.IDS.Models;

	/// <summary>
	/// Interaction logic for CameraSelectionControl.xaml
	/// </summary>
	public partial class CameraSelectionControl : UserControl {
		/// <summary>
		/// A public field, not a property; WPF bindings cannot target fields, so the list gets it
		/// as ItemsSource in code instead.
		/// </summary>
		public ObservableCollection<CameraItem> Cameras;
		private List<ConfigurableCameraViewModelBase> _cameraVmList;

		public System.EventHandler SaveChangesRequested;

		public CameraSelectionControl(List<ConfigurableCameraViewModelBase> cameras) {
			this.Cameras = new ObservableCollection<CameraItem>();
			// The caller's list is kept by reference, so a later UpdateCameras call sees view
			// models added to it since.
			this._cameraVmList = cameras;
			this.UpdateCameras();

			this.InitializeComponent();

			this._camerasList.ItemsSource = this.Cameras;
			this.DataContext = this;
		}

		public void UpdateCameras() {
			this.Cameras.Clear();
			foreach (var ccvm in this._cameraVmList) {
				// The type pattern also fails for null entries, so null items in the list are
				// skipped rather than throwing.
				if (ccvm is ConfigurableCameraViewModelBase vm) {
					if (!vm.IsActive) {
						this.Cameras.Add(vm.Camera);
					}
				}
			}
		}

		private void OnSaveChanges(object sender, RoutedEventArgs e) {
			this.SaveChangesRequested?.Invoke(this, System.EventArgs.Empty);
		}
	}
}
