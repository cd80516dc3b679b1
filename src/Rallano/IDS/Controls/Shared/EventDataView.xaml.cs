/*
 * Holds the details of one event for display, with the control as its own binding source. It keeps
 * image and heat map sources, id, threshold, name, type, source, triggering date, two event kind
 * flags, detection class and confidence level. Each setter stores the value and raises
 * PropertyChanged only when it differs from the old one.
 */
namespace Rallano.IDS.Controls.Shared {
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for EventDataView.xaml
	/// </summary>
	public partial class EventDataView : UserControl, INotifyPropertyChanged {
		/// <summary>
		/// Kept as strings and passed to bindings unchanged.
		/// </summary>
		private string _imageSource;
		private string _heatMapSource;
		private int _eventId;
		/// <summary>
		/// An int that reads 0 until set.
		/// </summary>
		private int _threshold;
		private string _eventName;
		private string _eventType;
		private string _source;
		/// <summary>
		/// Stored as already formatted text; nothing here parses or formats a date.
		/// </summary>
		private string _triggeringDate;
		/// <summary>
		/// The two kind flags are independent; nothing here keeps them from both being true or both
		/// false.
		/// </summary>
		private bool _isDetectionEvent;
		private bool _isThresholdEvent;
		private string _detectionClass;
		/// <summary>
		/// Stored as text and shown as given, with no numeric range checked here.
		/// </summary>
		private string _detectionConfidenceLevel;

		public EventDataView() {
			this.InitializeComponent();
			// Binding to itself makes these properties the source for the XAML bindings.
			this.DataContext = this;
		}

		public string ImageSource {
			get => this._imageSource;
			set {
				// String != compares text, so assigning the same path again raises no
				// notification.
				if (value != this._imageSource) {
					this._imageSource = value;
					this.OnPropertyChanged();
				}
			}
		}

		public string HeatMapSource {
			get => this._heatMapSource;
			set {
				if (value != this._heatMapSource) {
					this._heatMapSource = value;
					this.OnPropertyChanged();
				}
			}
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

		public int Threshold {
			get => this._threshold;
			set {
				if (value != this._threshold) {
					this._threshold = value;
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

		public string Source {
			get => this._source;
			set {
				if (value != this._source) {
					this._source = value;
					this.OnPropertyChanged();
				}
			}
		}

		public string TriggeringDate {
			get => this._triggeringDate;

			set {
				if (value != this._triggeringDate) {
					this._triggeringDate = value;
					this.OnPropertyChanged();
				}
			}
		}

		public bool IsDetectionEvent {
			get => this._isDetectionEvent;
			set {
				if (value != this._isDetectionEvent) {
					this._isDetectionEvent = value;
					this.OnPropertyChanged();
				}
			}
		}

		public bool IsThresholdEvent {
			get => this._isThresholdEvent;
			set {
				if (value != this._isThresholdEvent) {
					this._isThresholdEvent = value;
					this.OnPropertyChanged();
				}
			}
		}

		public string DetectionClass {
			get => this._detectionClass;
			set {
				if (value != this._detectionClass) {
					this._detectionClass = value;
					this.OnPropertyChanged();
				}
			}
		}

		public string DetectionConfidenceLevel {
			get => this._detectionConfidenceLevel;
			set {
				if (value != this._detectionConfidenceLevel) {
					this._detectionConfidenceLevel = value;
					this.OnPropertyChanged();
				}
			}
		}



		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName supplies the property name, so setting Threshold raises PropertyChanged
		/// with "Threshold".
		/// </summary>
		public void OnPropertyChanged([CallerMemberName] string prop = "") {
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
		}

		#endregion INotifyPropertyChanged implementation
	}
}
