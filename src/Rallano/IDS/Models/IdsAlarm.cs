using System;
using VideoOS.Platform;

namespace Rallano.IDS.Models
{
    /// <summary>
    /// An alarm of the VMS as the tabs show it, with the snapshot of its first frame.
    /// </summary>
    public class IdsAlarm
    {
        public DateTime Date { get; set; }
        public string Type { get; set; }
        public string Source { get; set; }
        public string Description { get; set; }
        public byte[] Frame { get; set; }
        public FQID SourceFQID { get; set; }
    }
}
