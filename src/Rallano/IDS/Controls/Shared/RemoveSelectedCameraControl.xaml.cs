/*
 * A minus-icon control bound to its own image paths; when OnRemoveButton_Click runs, it raises
 * OnRemoveSelection with itself as sender.
 */
using Rallano.IDS.Common;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Rallano.IDS.Controls.Shared
{
    /// <summary>
    /// Логика взаимодействия для RemoveSelectedCameraControl.xaml
    /// </summary>
    public partial class RemoveSelectedCameraControl : UserControl
    {

        public string IconMinus => System.IO.Path.Combine(Constants.ResourcePath, "minus.png");
        public string IconMinusHover => System.IO.Path.Combine(Constants.ResourcePath, "minus_hover.png");

        /// <summary>
        /// This is a public delegate field, not an event, so any holder can replace it. When it is
        /// null, a click is ignored.
        /// </summary>
        public EventHandler OnRemoveSelection;

        public RemoveSelectedCameraControl()
        {
            InitializeComponent();
            // The XAML bindings resolve against this control's own icon properties.
            DataContext = this;
        }

        private void OnRemoveButton_Click(object sender, MouseButtonEventArgs e)
        {
            OnRemoveSelection?.Invoke(this, EventArgs.Empty);
        }
    }
}
