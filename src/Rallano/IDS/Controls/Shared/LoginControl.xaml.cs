/*
 * Shows the login form bound to the given view model, seeding the password box by hand.
 */
using Rallano.IDS.ViewModels.Shared;

namespace Rallano.IDS.Controls.Shared
{
    public partial class LoginControl
    {
        private readonly LoginViewModel _viewModel;

        public LoginControl(LoginViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            // The password box is filled once here rather than through the binding, so later edits
            // are not sent back by this code.
            TxtPassword.Password = _viewModel.Password;
            DataContext = _viewModel;
        }
    }
}
