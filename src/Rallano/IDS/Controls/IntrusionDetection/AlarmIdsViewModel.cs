/*
 * Shows intrusion-detection alarms for one camera. The camera goes to the base class, and the
 * InitAlarms override fills the inherited Alarms collection through SdkUtils. The command opens an
 * info window for an alarm that is passed in as the command parameter.
 */
using System.Windows;
using Rallano.IDS.AlarmManagement;
using Rallano.IDS.Common;
using Rallano.IDS.Controls.Shared;
using Rallano.IDS.Models;

namespace Rallano.IDS.Controls.IntrusionDetection
{
    public class AlarmIdsViewModel : AlarmViewModelBase
    {
        private RelayCommand _openAlarmInfoWindowCommand;

        public RelayCommand OpenAlarmInfoWindowCommand
        {
            get
            {
                // The command is built on first read and reused after that. A parameter that is
                // not an IdsAlarm, null included, does nothing. Each run opens a new non-modal
                // window, so several can be open at once.
                return _openAlarmInfoWindowCommand ?? (_openAlarmInfoWindowCommand = new RelayCommand(obj =>
                           {
                               if (obj is IdsAlarm alarm)
                               {
                                   var window = new Window
                                   {
                                       Content = new AlarmInfoControl(alarm),
                                       Title = alarm.Description,
                                       WindowStartupLocation = WindowStartupLocation.CenterScreen
                                   };
                                   // Clearing the captured local on close drops the lambda's
                                   // reference to the window.
                                   window.Closed += delegate
                                       {
                                           window = null;
                                       };
                                   window.Show();
                               }
                           }));
            }
        }

        public AlarmIdsViewModel(CameraItem camera) : base(camera)
        {
        }

        protected override void InitAlarms()
        {
            // Fills the base collection with this camera's alarms collected under the "Rallano
            // IDS" name. Items are appended, not replaced.
            var alarms = new SdkUtils().CollectAlarms(Camera, "Rallano IDS");
            foreach (var alarm in alarms)
            {
                Alarms.Add(alarm);
            }
        }
    }
}
