namespace Rallano.IDS.Controls.Shared {
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	using VideoOS.Platform;
	using VideoOS.Platform.Live;

	using Rallano.IDS.AlarmManagement;
	using Rallano.IDS.Controls.OccupancyCounting;

	using Image = System.Drawing.Image;

	/// <summary>
	/// Interaction logic for EventControl.xaml
	/// </summary>
	public partial class EventControl : UserControl, INotifyPropertyChanged {
		private int _eventId;
		private string _eventName;
		private string _eventType;
		private EventDataView _eventDataView;

		/// <summary>
		/// The same EventDataView instance is kept and used as the content of every window this
		/// control opens.
		/// </summary>
		public EventControl(EventDataView eventDataView) {
			this._eventDataView = eventDataView;
			this.InitializeComponent();
			this.DataContext = this;
		}

		public int EventId {
			get => this._eventId;
			set {
				if (value != this._eventId) {
					this._eventId = value;
					this.OnPropertyChanged();
				}
			}
		}

		public string EventName {
			get => this._eventName;
			set {
				if (value != this._eventName) {
					this._eventName = value;
					this.OnPropertyChanged();
				}
			}
		}

		public string EventType {
			get => this._eventType;
			set {
				if (value != this._eventType) {
					this._eventType = value;
					this.OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Opens a new window on every click, with no reference kept. Its minimum size comes from
		/// the view's MinHeight and MinWidth. On closing, the window gives up the view, so the next
		/// window can host it.
		/// </summary>
		private void OnEventClicked(object sender, MouseButtonEventArgs e) {
			Window eventDataWindow = new Window {
				Content = this._eventDataView,
				Title = "Event Info",
				MinHeight = this._eventDataView.MinHeight,
				MinWidth = this._eventDataView.MinWidth
			};
			eventDataWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			eventDataWindow.Closed += (s, a) => eventDataWindow.Content = null;
			eventDataWindow.Show();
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
