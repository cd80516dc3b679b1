/*
 * Registers the alarm tab as a view item plugin, taking its name and id from the view model and
 * its tree icon from an embedded bitmap. It creates its manager once and disposes the view model
 * on Close.
 */
using System;
using System.Drawing;
using System.Reflection;
using VideoOS.Platform.Client;

namespace Rallano.IDS.AlarmControls
{
    internal class ViewItemPlugin<T> : VideoOS.Platform.Client.ViewItemPlugin where T : TabViewModelBase
    {
        private readonly Image _treeNodeImage;
        private ViewItemManager<T> _itemManager;
        private readonly T _viewModel;

        public ViewItemPlugin(T viewModel)
        {
            _viewModel = viewModel;
            Name = _viewModel.Name;
            Id = _viewModel.Id;

            var assembly = Assembly.GetExecutingAssembly();
            var assemblyName = assembly.GetName().Name;
            // The resource name is the assembly name plus ".Resources.AlarmPreview.bmp"; if it is
            // missing, the stream is null and Icon stays null.
            var stream = assembly.GetManifestResourceStream($"{assemblyName}.Resources.AlarmPreview.bmp");

            if (stream != null) _treeNodeImage = Image.FromStream(stream);
        }

        public override ViewItemManager GenerateViewItemManager()
        {
            // Built on first call and reused afterwards, so every request gets the same manager
            // and tab control.
            return _itemManager ?? (_itemManager = new ViewItemManager<T>(Name, _viewModel));
        }

        public override void Init()
        {
        }

        public override void Close()
        {
            // This view model is the same instance the workspace tab holds and disposes.
            _viewModel.Dispose();
        }

        public override Guid Id { get; }

        public override Image Icon => _treeNodeImage;

        public override string Name { get; }
    }
}
