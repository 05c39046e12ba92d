/*
 * Re-raises clicks from toggle buttons inside this control as the bubbling
 * LayoutDropDownButtonClick routed event, so parent elements can subscribe through the event
 * wrapper below.
 */
using WAFramework;namespace LayoutEditor
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    
    
    public partial class LayoutValues : Atom
    {
        public static readonly RoutedEvent LayoutDropDownButtonClickEvent = EventManager.RegisterRoutedEvent("LayoutDropDownButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToggleButton));
        
        public LayoutValues()
        {
            this.InitializeComponent();
        }
        
        public event RoutedEventHandler LayoutDropDownButtonClick
        {
            add
            {
                base.AddHandler(LayoutDropDownButtonClickEvent, value);
            }
            remove
            {
                base.RemoveHandler(LayoutDropDownButtonClickEvent, value);
            }
        }
        
        private void LayoutDropDownButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicks from any other source are ignored. The same event arguments are raised again
            // with only RoutedEvent replaced, so OriginalSource still points at the toggle button.
            if ((e.OriginalSource is ToggleButton))
            {
                e.RoutedEvent = LayoutDropDownButtonClickEvent;
                this.RaiseEvent(e);
            }
        }
    }
}
