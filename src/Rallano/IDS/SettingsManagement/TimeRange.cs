/*
 * Holds ranges as a flat list of pairs: AddInRange(8, 17) then AddInRange(20, 22) leaves [8, 17,
 * 20, 22], with each from value at an even index.
 */
using System.Collections.Generic;
using System.Linq;

namespace Rallano.IDS.SettingsManagement
{
    public class TimeRange
    {
        public List<int> Ranges;

        public TimeRange()
        {
            Ranges = new List<int>();
        }

        public void AddInRange(int from, int to)
        {
            Ranges.Add(from);
            Ranges.Add(to);
        }
    }
}
