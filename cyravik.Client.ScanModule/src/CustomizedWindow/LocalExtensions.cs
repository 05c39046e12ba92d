/*
 * Extension helpers that find the Window owning a nested or templated element and get its native
 * handle for interop calls.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;

namespace cyravik.Client.ScanModule.CustomizedWindow
{
    internal static class LocalExtensions
    {
        /// <summary>
        /// Locates the parent window
        /// </summary>
        public static void ForWindowFromChild(this object childDependencyObject, Action<Window> action)
        {
            // Input that is not a DependencyObject becomes null, so the loop never runs. The
            // search starts at the parent, so an element that is itself a Window is not matched;
            // if no ancestor is a Window, the action is never called.
            var childFrameworkElement = childDependencyObject as DependencyObject;

            // Find the parent window
            while (childFrameworkElement != null)
            {
                childFrameworkElement = VisualTreeHelper.GetParent(childFrameworkElement);
                if (childFrameworkElement is Window)
                {
                    action(childFrameworkElement as Window);
                    return;
                }
            }
        }

        public static void ForWindowFromTemplate(this object templateFrameworkElement, Action<Window> action)
        {
            // The direct cast throws for a sender that is not a FrameworkElement. The action runs
            // only when the element sits directly in a Window's template, because only
            // TemplatedParent is checked.
            var parentWindow = ((FrameworkElement)templateFrameworkElement).TemplatedParent as Window;

            if (parentWindow != null)
                action(parentWindow);
        }

        /// <summary>
        /// Allow us to easily pass the unmanaged window handle to interop functions
        /// </summary>
        public static IntPtr GetWindowHandle(this Window window)
        {
            // The handle is IntPtr.Zero until the window's native source has been created.
            var interopHelper = new System.Windows.Interop.WindowInteropHelper(window);
            return interopHelper.Handle;
        }
    }
}
