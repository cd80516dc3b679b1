/*
 * Holds a start and an end hour for a time range and keeps a 12-hour text label in step with each.
 * Setting StartTime or EndTime rewrites the matching label before notifying for the hour itself,
 * so bindings see both changes. The control is its own data context.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Rallano.IDS.Controls.Shared
{
    /// <summary>
    /// Interaction logic for TimeRangeControl.xaml
    /// </summary>
    public partial class TimeRangeControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string prop = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        private int _startTime;
        /// <summary>
        /// The slider gives whole hours from 0 to 24, shown on the 12-hour clock: 0 and 24 give
        /// "12 AM", 12 gives "12 PM", and 13 gives "1 PM".
        /// </summary>
        public int StartTime {
            get => _startTime; set {
                // The field starts at 0, whose label StartTimeStr starts with.
                if (value == _startTime) return;
                _startTime = value;
                // Hours 12 to 23 take the PM branch, so 23 gives "11 PM". Hours 0 to 11 and 24
                // take the AM branch, so 11 gives "11 AM".
                if (value >= 12 && value < 24)
                { StartTimeStr = $"{(value == 12 ? 12 : value - 12)} PM"; }
                else { StartTimeStr = $"{(value % 24 == 0 ? 12 : value)} AM"; }
                // This notification for StartTime fires after StartTimeStr has already notified
                // from its own setter.
                OnPropertyChanged();
            }
        }

        private int _endTime;
        public int EndTime {
            get => _endTime; set
            {
                // EndTime uses the same conversion as StartTime, so 18 gives "6 PM" and 24 gives
                // "12 AM".
                if (value == _endTime) return;
                _endTime = value;
                if (value >= 12 && value < 24)
                { EndTimeStr = $"{(value == 12 ? 12 : value - 12)} PM"; }
                else { EndTimeStr = $"{(value % 24 == 0 ? 12 : value)} AM"; }
                OnPropertyChanged();
            }
        }

        private string _startTimeStr = "12 AM";
        public string StartTimeStr
        {
            get => _startTimeStr;
            set
            {
                if (value == _startTimeStr) return;
                _startTimeStr = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// EndTimeStr also starts as "12 AM" to match the initial hour 0. The EndTime setter never
        /// writes it for 0, because setting 0 returns early.
        /// </summary>
        private string _endTimeStr = "12 AM";
        public string EndTimeStr
        {
            get => _endTimeStr;
            set
            {
                if (value == _endTimeStr) return;
                _endTimeStr = value;
                OnPropertyChanged();
            }
        }

        public TimeRangeControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }
    }
}
