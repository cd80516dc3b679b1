namespace Rallano.IDS.Controls.Shared {
	using System.IO;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	using Rallano.IDS.Common;
	using Rallano.IDS.Interfaces;
	using Rallano.IDS.ViewModels.Bases;

	/// <summary>
	/// Interaction logic for GeneralSettingsControl.xaml
	/// </summary>
	public partial class GeneralSettingsControl : UserControl {
		private Window _window;
		private UserControl _settingsView;
		private double _height;

		public GeneralSettingsControl(GeneralSettingsViewModelBase viewModel) {
			this.InitializeComponent();

			// A single settings view is created once and reused as the content of every window
			// this control opens.
			this._settingsView = new GeneralSettingsViewControl(viewModel);
			viewModel.SettingsSaved += this.OnSettingsSaved;
			// The window height is read once here. Later changes to WindowHeight on the view model
			// are not picked up.
			this._height = viewModel.WindowHeight;

			this.DataContext = this;
		}

		public string IconSettings {
			get => Path.Combine(Constants.ResourcePath, "settings.png");
		}

		public string IconSettingsHover {
			get => Path.Combine(Constants.ResourcePath, "settings_hover.png");
		}

		private void OnSettingsSaved(object sender, System.EventArgs e) {
			this._window.Close();
		}

		private void OnSettingsButton_Click(object sender, MouseButtonEventArgs e) {

			// The previous window is closed first, so the shared view is hosted by only one window
			// at a time.
			this._window?.Close();
			this._window = new Window {
				Content = this._settingsView,
				Height = this._height,
				Width = 400,
				Title = "General Settings",
				WindowStartupLocation = WindowStartupLocation.CenterScreen
			};
			this._window.Closed += this.OnWindowClosed;
			this._window.Show();
		}

		/// <summary>
		/// Runs on every close, whether saved or cancelled. The hosted view must implement
		/// IDefaultState or this cast throws. The closed window then gives up the view, so the next
		/// window can host it.
		/// </summary>
		private void OnWindowClosed(object sender, System.EventArgs e) {
			((IDefaultState)this._window.Content).SetDefaultState();
			this._window.Content = null;
		}
	}
}
