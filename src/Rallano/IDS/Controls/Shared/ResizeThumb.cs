/*
 * Which edge moves is set by the thumb's own alignment. A Top or Left drag moves the item's canvas
 * position and shrinks its size by the same amount, so the opposite edge stays fixed. A Bottom or
 * Right drag changes only the size. Center or Stretch leaves that axis unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Rallano.IDS.SettingsManagement;

namespace Rallano.IDS.Controls.Shared
{
    //A Thumb that resizes the control in its DataContext within the canvas bounds.
    //ResizeThumb_DragDelta handles its DragDelta event.
    public class ResizeThumb : Thumb
    {
        public ResizeThumb()
        {
            DragDelta += ResizeThumb_DragDelta;
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (DataContext is Control designerItem)
            {
                switch (VerticalAlignment)
                {
                    case VerticalAlignment.Bottom:
                        // The value is the amount to shrink, so a 10-pixel drag down gives -10 and
                        // the item grows. The cap keeps the item at or above MinHeight: at 120
                        // high with MinHeight 40, it can shrink by at most 80.
                        var deltaVertical = Math.Min(-e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        // If the new bottom edge would pass CanvasHeight, the step is skipped, not
                        // clamped.
                        if (Canvas.GetTop(designerItem) + designerItem.Height - deltaVertical <=
                            SettingsManager.CanvasHeight)
                            designerItem.Height -= deltaVertical;
                        break;
                    case VerticalAlignment.Top:
                        var deltaVertical2 = Math.Min(e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        // The top edge may not go above 0. Top and Height change together, so the
                        // bottom edge stays put.
                        if (Canvas.GetTop(designerItem) + deltaVertical2 >= 0)
                        {
                            Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + deltaVertical2);
                            designerItem.Height -= deltaVertical2;
                        }
                        break;
                }

                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        // With a width of 100 and MinWidth 30, a drag of 90 is capped at 70, so
                        // Left moves by 70 and the width becomes 30.
                        var deltaHorizontal = Math.Min(e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        if (Canvas.GetLeft(designerItem) + deltaHorizontal >= 0)
                        {
                            Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + deltaHorizontal);
                            designerItem.Width -= deltaHorizontal;
                        }
                        break;
                    case HorizontalAlignment.Right:
                        var deltaHorizontal2 = Math.Min(-e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        if (Canvas.GetLeft(designerItem) + designerItem.ActualWidth - deltaHorizontal2 <=
                            SettingsManager.CanvasWidth)
                            designerItem.Width -= deltaHorizontal2;
                        break;
                }
            }

            // The event is marked handled even when DataContext is not a Control, so the drag does
            // not bubble further.
            e.Handled = true;
        }
    }
}
