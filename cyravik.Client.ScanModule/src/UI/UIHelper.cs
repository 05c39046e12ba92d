using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace cyravik.Client.ScanModule.UI
{
    /// <summary>Finds thumbnails under the pointer for the drag and drop behaviours.</summary>
    internal static class UIHelper
    {
        /// <summary>The item container (thumbnail) at the position in the items control, or null over empty space.</summary>
        internal static UIElement GetUIElement(ItemsControl container, Point position)
        {
            var hit = container.InputHitTest(position) as DependencyObject;
            if (hit == null)
                return null;
            return ItemsControl.ContainerFromElement(container, hit) as UIElement;
        }

        /// <summary>True in the upper half of the element.</summary>
        internal static bool IsPositionAboveElement(UIElement element, Point position)
        {
            return position.Y < element.RenderSize.Height / 2;
        }

        internal static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    return found;
                var below = FindVisualChild<T>(child);
                if (below != null)
                    return below;
            }
            return null;
        }
    }
}
