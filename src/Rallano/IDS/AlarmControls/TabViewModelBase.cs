/*
 * Builds, for one tab, a camera view model, live-view control, metadata-info control and alarm
 * view for each camera item that the SDK returns, and routes the service's alarms to them. The
 * constructor subscribes to the service's AlarmReceived and then calls InitAllCameras, which fills
 * every collection through abstract factory methods that subclasses provide. Alarms are handled on
 * the WPF dispatcher, and the camera's metadata control, alarm view and list entry are updated
 * together. Dispose releases the service.
 */
using Rallano.IDS.AlarmManagement;
using Rallano.IDS.Common;
using Rallano.IDS.Controls.Shared;
using Rallano.IDS.Models;
using Rallano.IDS.Services;
using Rallano.IDS.ViewModels.Bases;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using VideoOS.Platform;

namespace Rallano.IDS.AlarmControls
{
	public abstract class TabViewModelBase : INotifyPropertyChanged, IDisposable
	{
		public string Name { get; protected set; }
		public Guid Id { get; protected set; }

		/// <summary>
		/// Public field set from outside; RemoveCameraFromBackend acts on it, and alarms for this
		/// camera raise no notification flag.
		/// </summary>
		public ConfigurableCameraViewModelBase SelectedCameraViewModel;
		protected readonly List<ConfigurableCameraViewModelBase> _configurableCameraModelsList;
		protected readonly List<Item> _cameraItemsList;
		protected readonly List<AlarmView> _alarmViewsList;
		/// <summary>
		/// Both dictionaries are keyed by the full FQID, while alarm matching compares only
		/// ObjectId; the getters below index directly, so an unknown key throws
		/// KeyNotFoundException.
		/// </summary>
		protected readonly Dictionary<FQID, LiveViewControl> _liveViewControlsDictionary;
		protected readonly Dictionary<FQID, CameraMetadataInfoControl> _cameraMetadataInfoControlsDictionary;
		protected readonly ServiceBase _service;
		protected readonly bool _useHeatmap;

		public virtual string IconRefresh { get => Path.Combine(Constants.ResourcePath, "refresh.png"); }
		public virtual string IconRefreshHover { get => Path.Combine(Constants.ResourcePath, "refresh_hover.png"); }
		public virtual string RallanoLogo { get => Path.Combine(Constants.ResourcePath, "rallano-logo.png"); }

		private RelayCommand _refreshCommand;
		public RelayCommand RefreshCommand
		{
			get
			{
				// Created on first read and cached, so every later read returns the same command
				// instance.
				return _refreshCommand ?? (_refreshCommand = new RelayCommand((obj) => {
					CheckRtspForAllCameras();
				}, null));
			}
		}

		private bool _disposedValue;

		private CategoryEnum _category;

		public TabViewModelBase(ServiceBase service, bool useHeatmap, CategoryEnum category)
		{
			_configurableCameraModelsList = new List<ConfigurableCameraViewModelBase>();
			_alarmViewsList = new List<AlarmView>();
			_liveViewControlsDictionary = new Dictionary<FQID, LiveViewControl>();
			_cameraMetadataInfoControlsDictionary = new Dictionary<FQID, CameraMetadataInfoControl>();
			// The camera list is read once here; InitAllCameras iterates this snapshot.
			_cameraItemsList = new SdkUtils().CameraList();
			_service = service;
			_service.AlarmReceived += OnAlarmReceived;
			_useHeatmap = useHeatmap;
			_category = category;

			// This virtual call runs from the base constructor, so subclass overrides execute
			// before the subclass constructor body, and fields that body assigns are still unset.
			InitAllCameras();
		}

		protected void InitAllCameras()
		{
			foreach (var sdkCameraItem in _cameraItemsList)
			{
				var camera = new CameraItem
				{
					Name = sdkCameraItem.Name,
					Id = sdkCameraItem.FQID,
					Uid = sdkCameraItem.FQID.ObjectId.ToString(),
				};

				AddCameraSettings(camera);

				var cameraVM = CreateConfigurableCameraViewModel(camera, sdkCameraItem);
				_configurableCameraModelsList.Add(cameraVM);

				// Indexer assignment means a duplicate FQID replaces the earlier control, while
				// the list Add calls keep both entries.
				_liveViewControlsDictionary[cameraVM.Camera.Id] = new LiveViewControl(cameraVM.Camera.Id, _useHeatmap, _category);
				_cameraMetadataInfoControlsDictionary[cameraVM.Camera.Id] = CreateCameraMetadataInfoControl(cameraVM);
				_alarmViewsList.Add(new AlarmView(CreateAlarmViewModel(cameraVM.Camera)));
			}

			// Connect _configurableCameraModelsList list
			foreach (var configurableCameraViewModel1 in _configurableCameraModelsList)
			foreach (var configurableCameraViewModel2 in _configurableCameraModelsList)
			{
                // Wires each camera to every other one: with 3 cameras this makes 3×2 = 6
                // subscriptions, and a camera never listens to itself.
                if (configurableCameraViewModel1 != configurableCameraViewModel2)
					configurableCameraViewModel1.CameraSelected += configurableCameraViewModel2.OnAnotherCameraSelected;
            }
        }

		public void RemoveCameraFromBackend()
		{
			// Removes on the backend first, then clears the stored backend id.
			SelectedCameraViewModel.RemoveCameraFromBackend();	
			SelectedCameraViewModel.UpdateBackendCameraId(null);
		}

		protected virtual void OnAlarmReceived(object sender, EventArgs e)
		{
			if (sender is IdsAlarm alarm)
			{
				// Invoke is synchronous, so the thread raising the alarm waits until the UI thread
				// has applied these updates.
				Application.Current.Dispatcher.Invoke(() =>
				{
					var camera = _configurableCameraModelsList.FirstOrDefault(c => {
						return c.Camera.Id.ObjectId == alarm.SourceFQID.ObjectId;
					});
					if (camera != null && camera != SelectedCameraViewModel) {
						camera.NotificationVisible = true;
					}

					var alarmView = _alarmViewsList.FirstOrDefault(p => {
						return p.VM.Camera.Id.ObjectId == alarm.SourceFQID.ObjectId;
					});

					if (alarmView != null) {
						alarmView.VM.AddAlarm(alarm);
					}

					// Keyed by the matched camera's own FQID; an alarm of an unlisted source counts
					// nowhere.
					if (camera != null) {
						_cameraMetadataInfoControlsDictionary[camera.Camera.Id].NewAlertsCount += 1;
					}
				});
			}
		}

		public virtual AlarmView GetAlarmViewByCameraId(FQID id)
		{
			// A null id yields an AlarmView built with a null view model instead of null; an id
			// with no match returns null.
			return id == null ? new AlarmView(null) : _alarmViewsList.FirstOrDefault(p => {
				return p.VM.Camera.Id.ObjectId == id.ObjectId;
			});
		}

		public virtual CameraMetadataInfoControl GetCameraMetadataInfoControlByCameraId(FQID id)
		{
			// Works only for FQIDs used as keys in InitAllCameras.
			return _cameraMetadataInfoControlsDictionary[id];
		}

		public virtual LiveViewControl GetLiveViewControlByCameraId(FQID id)
		{
			return _liveViewControlsDictionary[id];
		}

		public virtual List<ConfigurableCameraViewModelBase> GetConfigurableCameraViewModels()
		{
			// Returns the tab's own list, not a copy; AddNewCameraViewModel below receives the
			// same instance, so changes through either are shared.
			return _configurableCameraModelsList;
		}

		public virtual RemoveSelectedCameraControl CreateRemoveButtonControl()
		{
			return new RemoveSelectedCameraControl();
		}

		public virtual AddNewCameraControl CreateAddButtonControl()
		{
			return new AddNewCameraControl(new AddNewCameraViewModel(_configurableCameraModelsList));
		}

		public virtual ConfigurableCameraControl CreateConfigurableCameraControl(ConfigurableCameraViewModelBase camera)
		{
			return new ConfigurableCameraControl(camera);
		}

		public virtual GeneralSettingsControl CreateGeneralSettingsControl()
		{
			return new GeneralSettingsControl(CreateGeneralSettingsViewModel());
		}

		public virtual void CheckRtspForAllCameras()
		{
			// Runs CheckRtsp on each camera in list order on the calling thread.
			foreach (var camera in _configurableCameraModelsList)
			{
				camera.CheckRtsp();
			}
		}


		public virtual void InitService()
		{
			_service.Initialize();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged([CallerMemberName] string prop = "")
		{
			// CallerMemberName fills prop with the calling member's name when no argument is
			// given.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
		}

		// Child class should implementation
		protected abstract AlarmViewModelBase CreateAlarmViewModel(CameraItem camera);
		protected abstract ConfigurableCameraViewModelBase CreateConfigurableCameraViewModel(CameraItem camera, Item sdkCameraItem);
		protected abstract GeneralSettingsViewModelBase CreateGeneralSettingsViewModel();
		protected abstract CameraMetadataInfoControl CreateCameraMetadataInfoControl(ConfigurableCameraViewModelBase configurableCamera);
		protected abstract void AddCameraSettings(CameraItem camera);
		/// <summary>
		/// Returns an int from the database removal; its meaning is set by the subclass.
		/// </summary>
		public abstract int RemoveCameraConfigFromDatabase(string cameraId);

		// Dispose
		protected virtual void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls dispose the service only once.
			if (!_disposedValue)
			{
				if (disposing)
				{
					_service.Dispose();
				}

				_disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			// Stops the finalizer from running after explicit disposal.
			GC.SuppressFinalize(this);
		}
	}
}
