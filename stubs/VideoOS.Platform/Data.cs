// Stand-in of the SDK's event and alarm data (VideoOS.Platform.Data): plain data holders.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Data
{
    public class EventSource
    {
        public FQID FQID { get; set; }
        public string Name { get; set; }
    }

    public class EventHeader
    {
        public Guid ID { get; set; }
        public string Class { get; set; }
        public string Type { get; set; }
        public DateTime Timestamp { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }
        public EventSource Source { get; set; }
        public int Priority { get; set; }
        public string PriorityName { get; set; }
    }

    public class BaseEvent
    {
        public EventHeader EventHeader { get; set; }
    }

    public class Alarm : BaseEvent
    {
        public string StateName { get; set; }
        public int State { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public SnapshotList SnapshotList { get; set; }
    }

    public class Snapshot
    {
        public byte[] Image { get; set; }
    }

    public class SnapshotList : List<Snapshot>
    {
    }
}
