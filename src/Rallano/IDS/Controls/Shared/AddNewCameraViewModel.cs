/*
 * Lets the user pick cameras in a separate window and turns the checked ones on. AddCommand
 * refreshes one shared CameraSelectionControl and shows it in a lazily created window, reusing
 * that window while it stays open. When the picker asks to save, OnSaveChangesRequested closes the
 * window. Each checked entry is then matched by name against the camera list. Matching cameras are
 * marked active in both the view model and stored settings, sent to the backend, and announced
 * through SingleCameraAdded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Rallano.IDS.Common;
using Rallano.IDS.Models;
using Rallano.IDS.Models.DTOs.Api.Payloads;
using Rallano.IDS.SettingsManagement;

namespace Rallano.IDS.Controls.Shared
{
    public class AddNewCameraViewModel
    {
        /// <summary>
        /// Created once in the constructor and kept for the view model's life, so selections
        /// survive closing and reopening the window.
        /// </summary>
        private readonly CameraSelectionControl _selectionControl;
        private readonly List<ConfigurableCameraViewModelBase> _cameraList;
        /// <summary>
        /// Null whenever no selection window exists; OnWindowClosed resets it so the next command
        /// builds a fresh window.
        /// </summary>
        private Window _selectionWindow;
        private RelayCommand _addCommand;

        public string IconPlus => Path.Combine(Constants.ResourcePath, "plus.png");
        public string IconPlusHover => Path.Combine(Constants.ResourcePath, "plus_hover.png");

        public event EventHandler SingleCameraAdded;

        /// <summary>
        /// Built on first access and cached, so bindings always get the same command instance.
        /// </summary>
        public RelayCommand AddCommand =>
            _addCommand ?? (_addCommand = new RelayCommand(
                obj =>
                {
                    // Refreshes the picker on every click, including when the window is already
                    // open, so it reflects the current camera list.
                    _selectionControl.UpdateCameras();
                    if (_selectionWindow == null)
                    {
                        _selectionWindow = new Window
                        {
                            Content = _selectionControl,
                            Title = "Camera Selection",
                            Width = 300,
                            Height = 400,
                            WindowStartupLocation = WindowStartupLocation.CenterScreen
                        };
                        _selectionWindow.Closed += OnWindowClosed;
                    }

                    // A second click on an open window only brings it to the front instead of
                    // opening a duplicate.
                    if (_selectionWindow.IsVisible)
                    {
                        _selectionWindow.Activate();
                    }
                    else
                    {
                        _selectionWindow.Show();
                    }
                }, null));

        public AddNewCameraViewModel(List<ConfigurableCameraViewModelBase> cameraList)
        {
            _cameraList = cameraList;
            _selectionControl = new CameraSelectionControl(_cameraList);
            _selectionControl.SaveChangesRequested += OnSaveChangesRequested;
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // The closed window gives up the picker, so the next window can host it.
            _selectionWindow.Content = null;
            _selectionWindow = null;
        }

        private void OnSaveChangesRequested(object sender, EventArgs e)
        {
            _selectionWindow?.Close();
            // Only the picker's own event is handled; any other sender leaves the closed window as
            // the only effect.
            if (sender is CameraSelectionControl csc)
                foreach (var cam in csc.Cameras)
                    if (cam.IsChecked)
                    {
                        // Matching is by camera name, so with duplicate names only the first list
                        // entry is activated, and a checked name missing from the list is skipped.
                        var addedCamControl =
                            _cameraList.FirstOrDefault(p => p.Camera.Name == cam.Name);
                        if (addedCamControl != null)
                        {
                            addedCamControl.IsActive = true;

                            // The stored settings are updated and their change event raised here,
                            // so other listeners learn of the activation, not only this view
                            // model.
                            var camSettings = SettingsManager.GetCameraSettingsByVM(addedCamControl);
                            camSettings.IsActive = true;
                            camSettings.InvokeIsActiveChanged();

                            // The first send runs on the calling thread; only the ID update and
                            // config upload run in the background, and they are skipped when no
                            // response comes back.
                            var response = addedCamControl.SendCameraToBackend();
                            if (response != null)
                                Task.Run(() =>
                                {
                                    addedCamControl.UpdateBackendCameraId(response.Payload);
                                    addedCamControl.SendCameraConfigToBanckend();
                                });

                            // Raised for each activated camera whether or not the backend replied,
                            // with the camera's view model as sender.
                            SingleCameraAdded?.Invoke(addedCamControl, EventArgs.Empty);
                        }
                    }
        }
    }
}
