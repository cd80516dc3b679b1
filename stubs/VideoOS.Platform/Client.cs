// Stand-in of the SDK's Smart Client classes (VideoOS.Platform.Client): bare WPF controls and the base
// classes of view items, workspace tabs and options panels. No video is rendered.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace VideoOS.Platform.Client
{
    public class WindowInformation
    {
    }

    public class ViewItemWpfUserControl : UserControl
    {
        public WindowInformation WindowInformation { get; } = new WindowInformation();
        public virtual void Init() { }
        public virtual void Close() { }
    }

    public class PropertiesWpfUserControl : UserControl
    {
    }

    public abstract class ViewItemManager
    {
        protected ViewItemManager(string name) { Name = name; }
        public string Name { get; }
        public abstract ViewItemWpfUserControl GenerateViewItemWpfUserControl();
        public virtual PropertiesWpfUserControl GeneratePropertiesWpfUserControl() => null;
    }

    public abstract class ViewItemPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract System.Drawing.Image Icon { get; }
        public abstract ViewItemManager GenerateViewItemManager();
        public abstract void Init();
        public abstract void Close();
    }

    /// <summary>The layout of a workspace tab: its view items by position.</summary>
    public class ViewAndLayoutItem
    {
        public string Name { get; set; }
        public SortedDictionary<int, ViewItemPlugin> ViewItemPlugins { get; } = new SortedDictionary<int, ViewItemPlugin>();

        /// <summary>
        /// This stub drops the properties and keeps only the plug-in under its index, whereas the
        /// SDK passes them on as the inserted view item's properties.
        /// </summary>
        public void InsertViewItemPlugin(int index, ViewItemPlugin plugin, Dictionary<string, string> properties)
        {
            ViewItemPlugins[index] = plugin;
        }
    }

    public abstract class WorkSpacePlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public ViewAndLayoutItem ViewAndLayoutItem { get; } = new ViewAndLayoutItem();
        public abstract void Init();
        public abstract void Close();
    }

    public abstract class SettingsPanelPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Title { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract UserControl GenerateUserControl();
        public abstract void CloseUserControl();
        public abstract bool TrySaveChanges(out string errorMessage);
    }

    /// <summary>A live image viewer; this stand-in shows an empty area.</summary>
    public class ImageViewerWpfControlInternal : UserControl, IDisposable
    {
        public FQID CameraFQID { get; set; }
        public bool EnableVisibleTimestamp { get; set; }
        public bool EnableMouseControlledPtz { get; set; }
        public bool EnableMousePtzEmbeddedHandler { get; set; }
        public bool EnableDigitalZoom { get; set; }
        public bool EnableVisibleHeader { get; set; }
        public Size PaintSize => new Size(ActualWidth, ActualHeight);
        public void Initialize() { }
        public void Connect() { }
        public void Disconnect() { }
        public void Dispose() { }
    }

    public class ClientControl
    {
        public static ClientControl Instance { get; } = new ClientControl();

        public ImageViewerWpfControlInternal CreateImageViewerWpfControlInternal(WindowInformation windowInformation)
            => new ImageViewerWpfControlInternal();
    }
}
