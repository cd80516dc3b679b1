/*
 * Base for per-camera alarm lists: subclasses fill Alarms in InitAlarms, and new alarms are added
 * at the front.
 */
using System.Collections.ObjectModel;
using Rallano.IDS.Models;

namespace Rallano.IDS.Controls.Shared
{
    public abstract class AlarmViewModelBase
    {
        protected abstract void InitAlarms();
        public ObservableCollection<IdsAlarm> Alarms = new ObservableCollection<IdsAlarm>();
        public CameraItem Camera;

        public AlarmViewModelBase(CameraItem camera)
        {
            Camera = camera;
            // Called from the base constructor, so a subclass's InitAlarms runs before that
            // subclass's own constructor body; Camera and Alarms are already set.
            InitAlarms();
        }

        public void AddAlarm(IdsAlarm alarm)
        {
            // Inserting at index 0 keeps the newest alarm first in the bound list.
            Alarms.Insert(0,alarm);
        }
    }
}
