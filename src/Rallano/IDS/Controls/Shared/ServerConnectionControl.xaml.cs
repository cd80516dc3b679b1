/*
 * Uses a server-connection view model as the control's DataContext and manages the test-connection
 * button. The button starts disabled when the host is empty or the port is 0. It is enabled again
 * when the view model raises MakeVisibleTestButton.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using Rallano.IDS.Common;
using Rallano.IDS.ViewModels.Bases;

namespace Rallano.IDS.Controls.Shared
{
    /// <summary>
    /// Логика взаимодействия для ServerConnectionControl.xaml
    /// </summary>
    public partial class ServerConnectionControl : UserControl
    {
        private readonly ServerConnectionViewModelBase _viewModel;

        public ServerConnectionControl(ServerConnectionViewModelBase viewModel)
        {
            InitializeComponent();
            if (string.IsNullOrEmpty(viewModel.ServerHost) || viewModel.ServerPort == 0)
                TestConnectionButton.IsEnabled = false;

            _viewModel = viewModel;
            _viewModel.MakeVisibleTestButton += OnMakeVisibleTestButton;

            DataContext = _viewModel;
        }

        private void OnMakeVisibleTestButton(object sender, EventArgs e)
        {
            // Enabling is queued on the application dispatcher, so the button is changed on the UI
            // thread whatever thread raised the event.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(
                () =>
                {
                    TestConnectionButton.IsEnabled = true;
                });
        }

        private void PreviewHostInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void PreviewPortInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text containing any non-digit is blocked. For example, "8a" is rejected and
            // "80" passes.
            var regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
