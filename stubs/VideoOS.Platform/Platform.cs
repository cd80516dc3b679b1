// Stand-in of the VMS Smart Client SDK (VideoOS.Platform), written from the plug-in's calls. It is not
// the SDK: it holds a plain site in memory (items declared through Configuration.Instance.AddItem) and a
// message bus (see Messaging.cs) so that the plug-in's own code runs outside the Smart Client.
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Proxy.AlarmClient;

namespace VideoOS.Platform
{
    public enum HasChildren { No, Yes }

    public enum FolderType { No, UserDefined }

    public static class Kind
    {
        public static readonly Guid Camera = new Guid("F7445CFC-BAAA-4943-ADBC-3B7E9E609161");
    }

    public class ServerId
    {
        public ServerId(string hostname) { Hostname = hostname; }
        public string Hostname { get; }
        public override bool Equals(object obj) => obj is ServerId other && other.Hostname == Hostname;
        public override int GetHashCode() => Hostname.GetHashCode();
    }

    /// <summary>Identity of an item of the site; two FQIDs are equal when server and object id are.</summary>
    public class FQID
    {
        public FQID(ServerId serverId, Guid objectId, FolderType folderType, Guid kind)
        {
            ServerId = serverId;
            ObjectId = objectId;
            FolderType = folderType;
            Kind = kind;
        }

        public ServerId ServerId { get; }
        public Guid ObjectId { get; }
        public FolderType FolderType { get; }
        public Guid Kind { get; }

        public override bool Equals(object obj) => obj is FQID other && other.ObjectId == ObjectId && Equals(other.ServerId, ServerId);
        public override int GetHashCode() => ObjectId.GetHashCode();
    }

    public class Item
    {
        private readonly List<Item> _children = new List<Item>();

        public Item(FQID fqid, string name)
        {
            FQID = fqid;
            Name = name;
        }

        public FQID FQID { get; }
        public string Name { get; set; }
        /// <summary>What the site reports: No unless set; whoever declares a camera sets Yes.</summary>
        public HasChildren HasChildren { get; set; }

        public Item AddChild(Item child)
        {
            _children.Add(child);
            return child;
        }

        public List<Item> GetChildren() => new List<Item>(_children);
    }

    /// <summary>The site's item tree.</summary>
    public class Configuration
    {
        public static Configuration Instance { get; } = new Configuration();

        private readonly List<Item> _roots = new List<Item>();

        public FQID ServerFQID { get; } = new FQID(new ServerId("localhost"), Guid.NewGuid(), FolderType.No, Guid.Empty);

        public Item AddItem(Item item)
        {
            lock (_roots) _roots.Add(item);
            return item;
        }

        public void Clear()
        {
            lock (_roots) _roots.Clear();
        }

        /// <summary>The top-level items of that kind: folders of the kind and items themselves.</summary>
        public List<Item> GetItemsByKind(Guid kind)
        {
            lock (_roots) return _roots.Where(i => i.FQID.Kind == kind).ToList();
        }

        public Item GetItem(FQID fqid)
        {
            lock (_roots) return Find(_roots, fqid);
        }

        private static Item Find(IEnumerable<Item> items, FQID fqid)
        {
            foreach (var item in items)
            {
                if (item.FQID.Equals(fqid)) return item;
                var found = Find(item.GetChildren(), fqid);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class EnvironmentManager
    {
        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        public FQID MasterSite => Configuration.Instance.ServerFQID;

        /// <summary>
        /// Hands the message to the registered filters. A new-alarm command is stored by the event
        /// server and comes back to the filters as a new-alarm message.
        /// </summary>
        public void SendMessage(Message message)
        {
            if (message.MessageId == MessageId.Server.NewAlarmCommand && message.Data is Alarm alarm)
            {
                EventServer.Store(alarm);
                message = new Message(MessageId.Server.NewAlarmIndication, alarm);
            }
            MessageCommunicationManager.Deliver(message);
        }
    }

    /// <summary>What the Smart Client loads: the plug-in's identity and the parts it hands over.</summary>
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual string Manufacturer => string.Empty;
        public abstract void Init();
        public abstract void Close();
        public virtual List<WorkSpacePlugin> WorkSpacePlugins => new List<WorkSpacePlugin>();
        public virtual List<SettingsPanelPlugin> SettingsPanelPlugins => new List<SettingsPanelPlugin>();
    }
}
