/*
 * WPF user control that edits general settings through a view model handed in by the caller. The
 * constructor adjusts the layout when the model is the intrusion-detection variant, hosts the two
 * connection controls the model supplies, and then binds to the model. The save button and
 * SetDefaultState pass straight through to the model. A text-input filter blocks typed text that
 * contains any non-digit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Rallano.IDS.Interfaces;
using Rallano.IDS.ViewModels.Bases;
using Rallano.IDS.ViewModels.IntrusionDetection;

namespace Rallano.IDS.Controls.Shared
{
    /// <summary>
    /// Interaction logic for GeneralSettingsViewControl.xaml
    /// </summary>
    public partial class GeneralSettingsViewControl : UserControl, IDefaultState
    {
        #region Private Members

        private readonly GeneralSettingsViewModelBase _viewModel;

        #endregion

        #region Ctor

        public GeneralSettingsViewControl(GeneralSettingsViewModelBase viewModel)
        {
            InitializeComponent();
            // For the intrusion-detection model, row 1 is fixed at 10 pixels and the alerting
            // panel is collapsed.
            if (viewModel is IdsGeneralSettingsViewModel)
            {
                GeneralSettingsGrid.RowDefinitions[1].Height = new GridLength(10);
                AlertingConfigurationsPanel.Visibility = Visibility.Collapsed;
            }
            _viewModel = viewModel;

            // The model returns these controls as objects, so each is cast to UIElement; anything
            // else throws InvalidCastException here.
            ServerPanel.Children.Add((UIElement)_viewModel.GetRedisServerConnectionControl());
            ServerPanel.Children.Add((UIElement)_viewModel.GetSocketServerConnectionControl());

            this.DataContext = _viewModel;
        }

        #endregion

        #region Public Methods

        public void SetDefaultState()
        {
            _viewModel.SetDefaultState();
        }

        private void OnSaveClicked(object sender, RoutedEventArgs e)
        {
            _viewModel.SaveSettings();
        }

        private void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var reg = new Regex(@"[^0-9]+");
            // Handled set to true drops the typed text: "42" gets through, while "4a" is blocked
            // because "a" matches the non-digit pattern.
            e.Handled = reg.IsMatch(e.Text);
        }

        #endregion
    }
}
