/*
 * Re-raises clicks from buttons inside this control as the bubbling LockButtonClick routed event
 * for parent elements to handle.
 */
using WAFramework;namespace LayoutEditor
{
    using System.Windows;
    using System.Windows.Controls;
    
    
    public partial class LockButton : Atom
    {
        public static readonly RoutedEvent LockButtonClickEvent = EventManager.RegisterRoutedEvent("LockButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Button));
        
        public LockButton()
        {
            this.InitializeComponent();
        }
        
        public event RoutedEventHandler LockButtonClick
        {
            add
            {
                base.AddHandler(LockButtonClickEvent, value);
            }
            remove
            {
                base.RemoveHandler(LockButtonClickEvent, value);
            }
        }
        
        private void LockButton_Click(object sender, RoutedEventArgs e)
        {
            // Non-button sources are ignored; the arguments are reused with a new RoutedEvent,
            // keeping OriginalSource.
            if ((e.OriginalSource is Button))
            {
                e.RoutedEvent = LockButtonClickEvent;
                this.RaiseEvent(e);
            }
        }
    }
}
