/*
 * Holds one TabControl, built when the manager is constructed, and hands that same instance out on
 * every request; the properties pane is an empty control.
 */
using VideoOS.Platform.Client;

namespace Rallano.IDS.AlarmControls
{
    internal class ViewItemManager<T> : VideoOS.Platform.Client.ViewItemManager where T : TabViewModelBase
    {
        private readonly TabControl _tabControl;


        public ViewItemManager(string name, T viewModel) : base(name)
        {
            _tabControl = new TabControl(viewModel);
        }

        public override ViewItemWpfUserControl GenerateViewItemWpfUserControl()
        {
            // Returns the one control built in the constructor rather than a new one per call.
            return _tabControl;
        }

        public override PropertiesWpfUserControl GeneratePropertiesWpfUserControl()
        {
            return new PropertiesWpfUserControl();
        }
    }
}
