/*
 * Hosts a camera's mask-configuration editor, choosing the occupancy-counting or
 * intrusion-detection editor from the view-model type passed in. Editor back requests are
 * re-raised as SaveConfigRequested, and SetSavedState is passed down to whichever editor was
 * created.
 */
using Rallano.IDS.Controls.IntrusionDetection;
using Rallano.IDS.Controls.OccupancyCounting;
using Rallano.IDS.Models;
using System;
using System.Windows.Controls;

namespace Rallano.IDS.Controls.Shared
{
    /// <summary>
    /// Interaction logic for CameraConfigurationView.xaml
    /// </summary>
    public partial class CameraConfigurationView : UserControl
    {
        private MaskConfigControl _maskConfigView;
        private MaskIdsConfigControl _maskIdsConfigView;

        public EventHandler HeatMapRequested;
        public EventHandler MaskConfigRequested;
        public EventHandler MaskConfigChanged;
        public EventHandler MainConfigRequested;
        public event EventHandler SaveConfigRequested;

        public CameraConfigurationView(CameraItem camera, Type type, System.Drawing.Image image)
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this control's own members.
            DataContext = this;

            // The type is compared exactly, so a subclass of either view-model, or any other type,
            // adds no editor and leaves both fields null.
            if (type == typeof(ConfigurableOcsCameraVM))
            {
                _maskConfigView = new MaskConfigControl(camera, image);
                _maskConfigView.BackToMainRequested += OnBackRequested;
                MainGrid.Children.Add(_maskConfigView);
            }

            if(type == typeof(ConfigurableIdsCameraVM))
            {
                _maskIdsConfigView = new MaskIdsConfigControl(camera, image);
                _maskIdsConfigView.BackToMainRequested += OnBackRequested;
                MainGrid.Children.Add(_maskIdsConfigView);
            }
        }

        /// <summary>
        /// Only the editor built in the constructor is non-null, so at most one receives the call,
        /// and with an unmatched type nothing happens.
        /// </summary>
        public void SetSavedState()
        {
            if(_maskConfigView != null)
            {
                _maskConfigView.SetSavedState();
            }
            if(_maskIdsConfigView != null)
            {
                _maskIdsConfigView.SetSavedState();
            }
        }

        private void OnBackRequested(object sender, EventArgs e)
        {
            // The editor's own sender is passed through, so handlers see the child control rather
            // than this view.
            SaveConfigRequested?.Invoke(sender, e);
        }

        private void OnMaskConfigurationRequested(object sender, EventArgs e)
        {
            MainGrid.Children.Add(_maskConfigView);
            MaskConfigRequested?.Invoke(sender, e);
        }

        private void OnHeatMapRequested(object sender, EventArgs e)
        {
            HeatMapRequested?.Invoke(sender, e);
        }
    }
}
