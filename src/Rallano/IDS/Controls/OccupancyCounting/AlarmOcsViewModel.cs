using Rallano.IDS.AlarmManagement;
using Rallano.IDS.Controls.IntrusionDetection;
using Rallano.IDS.Models;

namespace Rallano.IDS.Controls.OccupancyCounting
{
    /// <summary>
    /// The alarm list of an occupancy counting camera; it opens an alarm as the intrusion list does.
    /// </summary>
    public class AlarmOcsViewModel : AlarmIdsViewModel
    {
        public AlarmOcsViewModel(CameraItem camera) : base(camera)
        {
        }

        protected override void InitAlarms()
        {
            foreach (var alarm in new SdkUtils().CollectAlarms(Camera, "Rallano OCS"))
            {
                Alarms.Add(alarm);
            }
        }
    }
}
