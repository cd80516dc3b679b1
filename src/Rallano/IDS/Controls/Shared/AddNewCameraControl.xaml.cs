/*
 * Wraps the camera-adding view model in a control, uses it as the binding source, and re-raises
 * its SingleCameraAdded event so the control's owner can subscribe without reaching into the view
 * model.
 */
using System;

namespace Rallano.IDS.Controls.Shared
{
    public partial class AddNewCameraControl
    {
        private readonly AddNewCameraViewModel _viewModel;

        public event EventHandler SingleCameraAdded;

        public AddNewCameraControl(AddNewCameraViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            // Subscribing before DataContext is set means no add made through the bound command
            // can be missed; the view model's event passes the added camera's view model as
            // sender.
            _viewModel.SingleCameraAdded += OnSingleCameraAdded;
            DataContext = _viewModel;
        }

        private void OnSingleCameraAdded(object sender, EventArgs e)
        {
            SingleCameraAdded?.Invoke(sender, e);
        }

        public void Close()
        {
        }
    }
}
