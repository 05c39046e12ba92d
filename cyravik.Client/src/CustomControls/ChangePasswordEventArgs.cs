/*
 * Defines routed event arguments that only pass the routed event and source to the base.
 */
using System.Windows;

namespace cyravik.Client.CustomControls
{
    public class ChangePasswordEventArgs : RoutedEventArgs
    {
        public ChangePasswordEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}
