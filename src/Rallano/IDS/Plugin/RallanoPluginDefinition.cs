/*
 * Registers the plug-in with the VMS client framework. Init fills the workspace tab and settings
 * panel lists that the framework reads through WorkSpacePlugins and SettingsPanelPlugins. Close
 * closes each entry and then empties both lists. Each tab wraps a view model of its own, created
 * when Init runs.
 */
using System;
using System.Collections.Generic;
using AlarmPreview;
using Rallano.IDS.AlarmControls;
using Rallano.IDS.AlarmControls.IntrusionDetection;
using Rallano.IDS.AlarmControls.OccupancyCounting;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Rallano.IDS.Plugin
{
    /// <summary>
    /// What the Smart Client loads: the Intrusion Detection and Occupancy Counting workspace tabs and
    /// the Rallano-IDS options panel.
    /// </summary>
    public class RallanoPluginDefinition : PluginDefinition
    {
        private readonly List<WorkSpacePlugin> _workSpacePlugins = new List<WorkSpacePlugin>();
        private readonly List<SettingsPanelPlugin> _settingsPanelPlugins = new List<SettingsPanelPlugin>();

        /// <summary>
        /// The same Guid is parsed on every read, so each call returns an equal value.
        /// </summary>
        public override Guid Id => new Guid("6A4E1C2B-3D5F-4A7B-9C8D-1E2F3A4B5C6D");

        public override string Name => "Rallano IDS";

        public override string Manufacturer => "Rallano";

        public override List<WorkSpacePlugin> WorkSpacePlugins => _workSpacePlugins;

        public override List<SettingsPanelPlugin> SettingsPanelPlugins => _settingsPanelPlugins;

        /// <summary>
        /// The lists stay empty until Init runs, and nothing clears them first, so a second Init
        /// would add a second set of tabs and panels.
        /// </summary>
        public override void Init()
        {
            _workSpacePlugins.Add(new WorkspaceTab<IntrusionDetectionViewModel>(new IntrusionDetectionViewModel()));
            _workSpacePlugins.Add(new WorkspaceTab<OccupancyCountingViewModel>(new OccupancyCountingViewModel()));
            _settingsPanelPlugins.Add(new SettingsPanel());
        }

        public override void Close()
        {
            foreach (var workSpacePlugin in _workSpacePlugins)
            {
                workSpacePlugin.Close();
            }
            foreach (var settingsPanelPlugin in _settingsPanelPlugins)
            {
                settingsPanelPlugin.Close();
            }
            // Clearing after every entry is closed lets a later Init start again from empty lists.
            _workSpacePlugins.Clear();
            _settingsPanelPlugins.Clear();
        }
    }
}
