/*
 * Builds a window that hosts the plug-in outside the Smart Client. It first registers two camera
 * items, Gate and Parking, under the master site. It then creates the WPF Application and
 * initializes the plug-in definition. Next it initializes each workspace tab and each of that
 * tab's view item plugins, adding one tab page per view item and one per settings panel. The
 * plug-in is closed when the application exits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Rallano.IDS.Plugin;
using VideoOS.Platform;

namespace SmartClientExample
{
    /// <summary>
    /// Loads the plug-in definition as the Smart Client does, on a stand-in site with two cameras, and
    /// shows each workspace tab's view item and the options panel in a window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var site = EnvironmentManager.Instance.MasterSite.ServerId;
            // Each camera gets a new Guid, so its FQID differs on every run.
            foreach (var name in new[] { "Gate", "Parking" })
                Configuration.Instance.AddItem(new Item(new FQID(site, Guid.NewGuid(), FolderType.No, Kind.Camera), name) { HasChildren = HasChildren.Yes });

            var application = new Application();
            var plugin = new RallanoPluginDefinition();
            plugin.Init();

            var tabs = new TabControl();
            foreach (var workSpace in plugin.WorkSpacePlugins)
            {
                workSpace.Init();
                foreach (var viewItemPlugin in workSpace.ViewAndLayoutItem.ViewItemPlugins.Values)
                {
                    viewItemPlugin.Init();
                    var view = viewItemPlugin.GenerateViewItemManager().GenerateViewItemWpfUserControl();
                    view.Init();
                    // A workspace with several view item plugins yields several pages, all headed
                    // with the workspace name.
                    tabs.Items.Add(new TabItem { Header = workSpace.Name, Content = view });
                }
            }
            foreach (var settingsPanel in plugin.SettingsPanelPlugins)
            {
                settingsPanel.Init();
                tabs.Items.Add(new TabItem { Header = settingsPanel.Title, Content = settingsPanel.GenerateUserControl() });
            }

            // Run blocks until the window closes, so Close on Exit releases the tabs and settings
            // panel only after the last page is gone.
            application.Exit += (sender, e) => plugin.Close();
            application.Run(new Window { Title = plugin.Name, Content = tabs, Width = 1280, Height = 800 });
        }
    }
}
