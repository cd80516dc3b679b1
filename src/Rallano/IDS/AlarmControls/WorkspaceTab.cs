/*
 * Adds a workspace tab that shows a single view item plugin for the view model; name and id come
 * from the view model, and Close disposes it.
 */
using System;
using VideoOS.Platform.Client;

namespace Rallano.IDS.AlarmControls
{
    internal class WorkspaceTab<T> : WorkSpacePlugin where T : TabViewModelBase
    {
        private ViewItemPlugin<T> _plugin;
        private readonly T _viewModel;

        public WorkspaceTab(T viewModel)
        {
            _viewModel = viewModel;
            Id = _viewModel.Id;
            Name = _viewModel.Name;
        }

        public override void Init()
        {
            _plugin = new ViewItemPlugin<T>(_viewModel);
            ViewAndLayoutItem.Name = Name;

            // The plugin goes in at position 0 with an empty properties dictionary, so the layout
            // holds only this view item.
            ViewAndLayoutItem.InsertViewItemPlugin(0, _plugin, new System.Collections.Generic.Dictionary<string, string>());
        }

        public override void Close()
        {
            _viewModel.Dispose();
        }

        public override Guid Id { get; }

        public override string Name { get; }
    }
}
