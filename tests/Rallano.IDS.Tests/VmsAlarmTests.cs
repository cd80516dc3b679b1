/*
 * Tests alarm handling against the VMS environment. RaiseAlarm sends a new-alarm message for a
 * camera Item built by Camera. The services' AlarmReceived events, SdkUtils.CollectAlarms and the
 * OCS alarm list view model must each pick out only the alarms of their own type and camera. The
 * last test builds a folder tree in Configuration and checks that the camera lists flatten it.
 * Tests that raise alarms clear EventServer first, so alarms from earlier tests do not count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rallano.IDS.AlarmManagement;
using Rallano.IDS.AlarmManagement.IntrusionDetection;
using Rallano.IDS.AlarmManagement.OccupancyCounting;
using Rallano.IDS.Common;
using Rallano.IDS.Controls.OccupancyCounting;
using Rallano.IDS.Models;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Proxy.AlarmClient;
using Xunit;

namespace Rallano.IDS.Tests
{
    public class VmsAlarmTests
    {
        /// <summary>
        /// Every test item's FQID uses the master site's server id.
        /// </summary>
        private static readonly ServerId Site = EnvironmentManager.Instance.MasterSite.ServerId;

        private static Item Camera(string name, FolderType folderType = FolderType.No)
        {
            // Every item has Kind.Camera; a folderType other than No marks it as a folder in the
            // tree.
            return new Item(new FQID(Site, Guid.NewGuid(), folderType, Kind.Camera), name) { HasChildren = HasChildren.Yes };
        }

        private static void RaiseAlarm(Item camera, string type, DateTime timestamp, byte[] snapshot = null)
        {
            // The alarm always carries one snapshot, whose image is null unless a snapshot is
            // given.
            var alarm = new Alarm
            {
                EventHeader = new EventHeader
                {
                    ID = Guid.NewGuid(),
                    Type = type,
                    Timestamp = timestamp,
                    Source = new EventSource { FQID = camera.FQID, Name = camera.Name }
                },
                Description = type + " at " + timestamp.ToString("o"),
                SnapshotList = new SnapshotList { new Snapshot { Image = snapshot } }
            };
            // Sends the alarm as a Server.NewAlarmCommand message, which the services listen for.
            EnvironmentManager.Instance.SendMessage(new Message("Server.NewAlarmCommand", alarm));
        }

        [Fact]
        public void EachServiceTurnsTheNewAlarmsOfItsOwnTypeIntoIdsAlarms()
        {
            EventServer.Clear();
            var camera = Camera("Gate");
            var ids = new IntrusionDetectionService();
            var ocs = new OccupancyCountingService();
            var idsAlarms = new List<IdsAlarm>();
            var ocsAlarms = new List<IdsAlarm>();
            // AlarmReceived passes the converted IdsAlarm as the sender.
            ids.AlarmReceived += (s, e) => idsAlarms.Add((IdsAlarm)s);
            ocs.AlarmReceived += (s, e) => ocsAlarms.Add((IdsAlarm)s);
            try
            {
                ids.Initialize();
                ocs.Initialize();
                var time = DateTime.Now;

                RaiseAlarm(camera, Constants.IdsEventType, time, new byte[] { 1, 2 });
                RaiseAlarm(camera, Constants.OcsEventType, time.AddSeconds(1));
                // A motion event matches neither service type and must reach neither list.
                RaiseAlarm(camera, "Motion event", time.AddSeconds(2));

                var idsAlarm = Assert.Single(idsAlarms);
                Assert.Equal(Constants.IdsEventType, idsAlarm.Type);
                Assert.Equal(camera.FQID, idsAlarm.SourceFQID);
                Assert.Equal("Gate", idsAlarm.Source);
                // The converted alarm keeps the header timestamp exactly and the snapshot bytes as
                // Frame.
                Assert.Equal(time, idsAlarm.Date);
                Assert.Equal(new byte[] { 1, 2 }, idsAlarm.Frame);
                Assert.Equal(Constants.OcsEventType, Assert.Single(ocsAlarms).Type);
            }
            finally
            {
                ids.Dispose();
                ocs.Dispose();
            }
        }

        [Fact]
        public void CollectAlarmsGivesACamerasAlarmsOfATypeNewestFirstTenAtMost()
        {
            EventServer.Clear();
            var gate = Camera("Gate");
            var start = new DateTime(2026, 1, 1, 8, 0, 0);
            // Gate gets minutes 0,19,2,17,4,15,6,13,8,11,10,9, so raise order is not time order.
            // Newest-first order gives 19,17,15,13,11,10,9,8,6,4; minutes 2 and 0 fall outside the
            // ten.
            for (var i = 0; i < 12; i++)
                RaiseAlarm(gate, Constants.IdsEventType, start.AddMinutes(i % 2 == 0 ? i : 20 - i));
            // The OCS alarm and the Door alarm are newer than every Gate IDS alarm, so alarms[0]
            // being minute 19 shows both were filtered out.
            RaiseAlarm(gate, Constants.OcsEventType, start.AddHours(1));
            RaiseAlarm(Camera("Door"), Constants.IdsEventType, start.AddHours(2));

            // Cameras are matched by Name; the second argument is passed as it stands.
            var alarms = new SdkUtils().CollectAlarms(new CameraItem { Name = "Gate" }, "Rallano IDS");

            Assert.Equal(10, alarms.Count);
            Assert.All(alarms, a => Assert.Equal("Gate", a.Source));
            Assert.All(alarms, a => Assert.Equal(Constants.IdsEventType, a.Type));
            Assert.Equal(alarms.Select(a => a.Date).OrderByDescending(d => d), alarms.Select(a => a.Date));
            Assert.Equal(start.AddMinutes(19), alarms[0].Date);
        }

        [Fact]
        public void TheOcsAlarmListShowsOnlyOcsAlarms()
        {
            EventServer.Clear();
            var gate = Camera("Gate");
            RaiseAlarm(gate, Constants.IdsEventType, DateTime.Now);
            RaiseAlarm(gate, Constants.OcsEventType, DateTime.Now);

            // The list loads on construction, matching Gate by name, and keeps only the OCS alarm.
            var list = new AlarmOcsViewModel(new CameraItem { Name = "Gate" });

            Assert.Equal(Constants.OcsEventType, Assert.Single(list.Alarms).Type);
        }

        [Fact]
        public void CameraListsFindCamerasInsideFoldersOnceEach()
        {
            Configuration.Instance.Clear();
            var building = Configuration.Instance.AddItem(Camera("Building", FolderType.UserDefined));
            building.AddChild(Camera("Gate"));
            // Tree: Building holds Gate and the folder Floor 1, which holds Door; Yard sits at the
            // top level.
            building.AddChild(Camera("Floor 1", FolderType.UserDefined)).AddChild(Camera("Door"));
            Configuration.Instance.AddItem(Camera("Yard"));
            try
            {
                var sdkUtils = new SdkUtils();
                // The first call's result is discarded; asserting on the second shows that calling
                // again does not list cameras twice.
                sdkUtils.CameraList();
                var names = sdkUtils.CameraList().Select(c => c.Name).OrderBy(n => n);

                // The folders are left out and the nested cameras are found, each once.
                Assert.Equal(new[] { "Door", "Gate", "Yard" }, names);
                Assert.Equal(names, new SdkUtils().CameraListForUser().Select(c => c.Name).OrderBy(n => n));
            }
            finally
            {
                Configuration.Instance.Clear();
            }
        }
    }
}
