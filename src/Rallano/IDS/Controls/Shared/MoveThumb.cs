/*
 * A drag handle that moves the control in its DataContext around a Canvas, keeping it inside the
 * canvas size from SettingsManager.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Rallano.IDS.SettingsManagement;

namespace Rallano.IDS.Controls.Shared
{
    public class MoveThumb : Thumb
    {
        public MoveThumb()
        {
            DragDelta += MoveThumb_DragDelta;
        }

        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        { 
            // Only a Control set as DataContext is moved; any other DataContext makes the drag do
            // nothing.
            if (DataContext is Control designerItem)
            {
                var left = Canvas.GetLeft(designerItem);
                var top = Canvas.GetTop(designerItem);
                
                // The left and top edges are clamped at 0 first, e.g. left 10 with a change of -15
                // gives -5, which becomes 0.
                left = left + e.HorizontalChange >= 0 ? left + e.HorizontalChange : 0;
                top = top + e.VerticalChange >= 0 ? top + e.VerticalChange : 0;

                // The right and bottom edges are clamped second, so they win on a canvas smaller
                // than the item; e.g. width 100 on an 800-wide canvas with left 750 gives 850, so
                // left becomes 700.
                left = left + designerItem.ActualWidth < SettingsManager.CanvasWidth ? left : SettingsManager.CanvasWidth - designerItem.ActualWidth;
                top = top + designerItem.ActualHeight < SettingsManager.CanvasHeight ? top : SettingsManager.CanvasHeight - designerItem.ActualHeight;
                
                Canvas.SetLeft(designerItem, left);
                Canvas.SetTop(designerItem, top);
            }
        }
    }
}
