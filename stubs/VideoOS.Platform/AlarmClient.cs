// Stand-in of the SDK's alarm query (VideoOS.Platform.Proxy.Alarm / .AlarmClient): the event server
// keeps the alarms sent to it as new-alarm commands, and GetAlarmLines filters, orders and pages them.
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Data;
using VideoOS.Platform.Proxy.Alarm;

namespace VideoOS.Platform.Proxy.Alarm
{
    /// <summary>
    /// Only three operators exist in this stub, while the SDK's Operator also offers comparisons
    /// such as LessThan and GreaterThan.
    /// </summary>
    public enum Operator { Equals, NotEquals, Contains }

    public enum Target { EventType, Source, Timestamp }

    public enum Order { Ascending, Descending }

    public class Condition
    {
        public Operator Operator { get; set; }
        public Target Target { get; set; }
        public object Value { get; set; }
    }

    public class OrderBy
    {
        public Order Order { get; set; }
        public Target Target { get; set; }
    }

    public class AlarmFilter
    {
        public Condition[] Conditions { get; set; }
        public OrderBy[] Orders { get; set; }
    }

    public class AlarmLine
    {
        public Guid Id { get; set; }
        public DateTime Timestamp { get; set; }
        public string Type { get; set; }
        public string SourceName { get; set; }
        public string Description { get; set; }
    }
}

namespace VideoOS.Platform.Proxy.AlarmClient
{
    public interface IAlarmClient
    {
        AlarmLine[] GetAlarmLines(int from, int maxCount, AlarmFilter filter);
        Snapshot[] GetSnapshots(Guid alarmId);
    }

    public class AlarmClientManager
    {
        /// <summary>
        /// The server id is ignored in this stub, so every call gets a client over one alarm list
        /// held in this process. The SDK instead returns a client for the given server's event
        /// server.
        /// </summary>
        public IAlarmClient GetAlarmClient(ServerId serverId) => new EventServer();
    }

    /// <summary>The alarms of the site, in the order they were raised.</summary>
    public class EventServer : IAlarmClient
    {
        private static readonly List<Data.Alarm> Alarms = new List<Data.Alarm>();

        public static void Store(Data.Alarm alarm)
        {
            lock (Alarms) Alarms.Add(alarm);
        }

        public static void Clear()
        {
            lock (Alarms) Alarms.Clear();
        }

        public AlarmLine[] GetAlarmLines(int from, int maxCount, AlarmFilter filter)
        {
            IEnumerable<AlarmLine> lines;
            lock (Alarms)
                lines = Alarms.Select(a => new AlarmLine
                {
                    Id = a.EventHeader.ID,
                    Timestamp = a.EventHeader.Timestamp,
                    Type = a.EventHeader.Type,
                    SourceName = a.EventHeader.Source?.Name,
                    Description = a.Description
                }).ToList();

            foreach (var condition in filter?.Conditions ?? new Condition[0])
                lines = lines.Where(l => Matches(condition, Field(l, condition.Target))).ToList();

            IOrderedEnumerable<AlarmLine> ordered = null;
            foreach (var order in filter?.Orders ?? new OrderBy[0])
            {
                Func<AlarmLine, IComparable> key = l => order.Target == Target.Timestamp ? (IComparable)l.Timestamp : (string)Field(l, order.Target) ?? "";
                ordered = order.Order == Order.Descending
                    ? (ordered == null ? lines.OrderByDescending(key) : ordered.ThenByDescending(key))
                    : (ordered == null ? lines.OrderBy(key) : ordered.ThenBy(key));
            }

            return (ordered ?? lines).Skip(from).Take(maxCount).ToArray();
        }

        public Snapshot[] GetSnapshots(Guid alarmId)
        {
            lock (Alarms)
                return Alarms.FirstOrDefault(a => a.EventHeader.ID == alarmId)?.SnapshotList?.ToArray() ?? new Snapshot[0];
        }

        private static object Field(AlarmLine line, Target target)
        {
            switch (target)
            {
                case Target.EventType: return line.Type;
                case Target.Source: return line.SourceName;
                default: return line.Timestamp;
            }
        }

        private static bool Matches(Condition condition, object value)
        {
            var text = Convert.ToString(value);
            var wanted = Convert.ToString(condition.Value);
            switch (condition.Operator)
            {
                case Operator.Contains: return text != null && text.Contains(wanted);
                case Operator.NotEquals: return text != wanted;
                default: return text == wanted;
            }
        }
    }
}
