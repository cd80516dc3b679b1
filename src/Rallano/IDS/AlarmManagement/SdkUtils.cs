/*
 * Reads cameras and alarms through the VideoOS Platform SDK. CameraList walks the configuration
 * tree recursively and fills the shared _cameras field through CollectCameras. CollectAlarms
 * filters the alarm server by event type and camera name, then builds one IdsAlarm per alarm line
 * with its first snapshot image. CameraListForUser walks the rule folders through the
 * Configuration API client, then returns CameraList's result.
 */
using Rallano.IDS.Models;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;
using System.Linq;
using VideoOS.Platform.Data;

namespace Rallano.IDS.AlarmManagement
{
    public class SdkUtils
    {
        /// <summary>
        /// Filled anew by each CameraList call.
        /// </summary>
        private List<Item> _cameras = new List<Item>();

        public List<Item> CameraList()
        {
            // CollectCameras appends to the field, so it must be replaced first; otherwise
            // repeated calls would pile up duplicates. Each call hands back a fresh list, so lists
            // returned earlier are not changed.
            _cameras = new List<Item>();
            var items = Configuration.Instance.GetItemsByKind(Kind.Camera);
            CollectCameras(items);
            return _cameras;
        }

        private void CollectCameras(List<Item> items)
        {
            foreach (var item in items)
            {
                // An item is taken as a camera when it has children and is not a folder. Every
                // other item is recursed into, which flattens nested folders of any depth.
                if (item.HasChildren == HasChildren.Yes && item.FQID.FolderType == FolderType.No)
                {
                    _cameras.Add(item);
                }
                else
                {
                    CollectCameras(item.GetChildren());
                }
            }
        }

        public List<IdsAlarm> CollectAlarms(CameraItem camera, string alarmType)
        {
            // Contains matches any event type that includes alarmType as a substring. The source
            // condition below requires the exact camera name.
            var eventCondition = new Condition
            {
                Operator = Operator.Contains,
                Target = Target.EventType,
                Value = alarmType
            };

            var sourceCondition = new Condition
            {
                Operator = Operator.Equals,
                Target = Target.Source,
                Value = camera.Name
            };

            var conditions = new List<Condition> { eventCondition, sourceCondition };
            var client = new AlarmClientManager();
            // Asks for the alarm client of the server the session is connected to.
            var alarmClient = client.GetAlarmClient(Configuration.Instance.ServerFQID.ServerId);
            var alarmFilter = new AlarmFilter();
            alarmFilter.Conditions = conditions.ToArray();
            var order = new OrderBy();
            // Newest first, so the ten lines taken below are the most recent ones.
            order.Order = Order.Descending;
            order.Target = Target.Timestamp;
            alarmFilter.Orders = new OrderBy[] { order };
            // Start index 0, count 10: at most ten alarm lines are returned.
            var alarms = alarmClient.GetAlarmLines(0, 10, alarmFilter);
            var resAlarms = new List<IdsAlarm>();
            foreach (var alarm in alarms)
            {
                // One extra server call per alarm. Frame stays null when no snapshots come back.
                var snapshots = alarmClient.GetSnapshots(alarm.Id);
                resAlarms.Add(
                    new IdsAlarm
                    {
                        Date = alarm.Timestamp,
                        Description = alarm.Description,
                        Type = alarm.Type,
                        Source = alarm.SourceName,
                        Frame = snapshots?.FirstOrDefault()?.Image
                    });
            }

            return resAlarms;
        }

        /// <summary>
        /// Walks the rule folder tree five levels deep into a local list, then returns the cameras
        /// of the site as the logged-in user sees them, read anew by CameraList.
        /// </summary>
        public List<Item> CameraListForUser()
        {
           var list = new List<VideoOS.ConfigurationAPI.ConfigurationItem>();
            var config = AlarmPreview.AlarmManagement.ConfigurationApiClient.CreateClient();

            var folderType1 = "/RuleFolder";
            var folders = config.GetChildItems(folderType1);
            foreach (var folder in folders)
            {
                list.Add(folder);
                var secondLevelFolders = config.GetChildItems(folder.Path);
                foreach(var secondLevelItem in secondLevelFolders)
                {
                    list.Add(secondLevelItem);
                    var thirdLevelFolders = config.GetChildItems(secondLevelItem.Path);
                    foreach(var thirdLevelFolder in thirdLevelFolders)
                    {
                        list.Add(thirdLevelFolder);
                        var lastLevelFolders = config.GetChildItems(thirdLevelFolder.Path);
                        foreach(var lastLevel in lastLevelFolders)
                        {
                            list.Add(lastLevel);
                            // Fifth-level items are added but not opened further; items below that
                            // depth are never visited. Each item at levels one to four costs one
                            // GetChildItems call.
                            var levelFolders = config.GetChildItems(lastLevel.Path);
                            foreach(var level in levelFolders)
                            {
                                list.Add(level);
                            }
                        }
                    }
                }
            }

            return CameraList();
        }
    }
}
