/*
 * A XAML-defined control that exposes an image, its width and height, a text and a collection of
 * DropDownItemTemplate items as dependency properties. Clicks and selection changes from its inner
 * toggle button, two buttons and list box reach private handlers. Each handler retags the same
 * event args with one of this control's own routed events and raises it again, so outer code
 * subscribes to DropDownButtonClick, NewButtonClick, ManageButtonClick or
 * DropDownListSelectionChanged. Callers can also hide the two buttons and switch the list to a
 * centered item style taken from resources.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WAFramework;

namespace LayoutEditor
{
    public partial class DropDownButton : Atom
    {
        /// <summary>
        /// These properties are registered without metadata, so they default to null for references
        /// and 0.0 for the two doubles until set or bound.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(DropDownButton));

        public static readonly DependencyProperty ImageWidthProperty =
           DependencyProperty.Register("ImageWidth", typeof(double), typeof(DropDownButton));

        public static readonly DependencyProperty ImageHeightProperty =
         DependencyProperty.Register("ImageHeight", typeof(double), typeof(DropDownButton));

        public static readonly DependencyProperty TextProperty =
         DependencyProperty.Register("Text", typeof(string), typeof(DropDownButton));

        public static readonly DependencyProperty ItemsListProperty =
           DependencyProperty.Register("ItemsList", typeof(Collection<DropDownItemTemplate>), typeof(DropDownButton));

        /// <summary>
        /// All four events bubble. Each is registered with the type of the inner control it
        /// forwards from (ToggleButton, Button or ListBox) as its owner type.
        /// </summary>
        public static readonly RoutedEvent DropDownButtonClickEvent =
          EventManager.RegisterRoutedEvent("DropDownButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToggleButton));

        public static readonly RoutedEvent NewButtonClickEvent =
          EventManager.RegisterRoutedEvent("NewButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Button));

        public static readonly RoutedEvent ManageButtonClickEvent =
          EventManager.RegisterRoutedEvent("ManageButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Button));

        public static readonly RoutedEvent DropDownListSelectionChangedEvent =
         EventManager.RegisterRoutedEvent("DropDownListSelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(ListBox));

        public DropDownButton()
        {
            this.InitializeComponent();
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public double ImageWidth 
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        public double ImageHeight 
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public String Text
        {
            get { return (String)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Collection<DropDownItemTemplate> ItemsList
        {
            get { return (Collection<DropDownItemTemplate>)GetValue(ItemsListProperty); }
            set { SetValue(ItemsListProperty, value); }
        }

        public event RoutedEventHandler DropDownButtonClick
        {
            add { AddHandler(DropDownButtonClickEvent, value); }
            remove { RemoveHandler(DropDownButtonClickEvent, value); }
        }

        /// <summary>
        /// Forwards only clicks whose original source is a ToggleButton. The same args object gets
        /// the new routed event and is raised from this control, so handlers still see the original
        /// source.
        /// </summary>
        private void DropDownButton_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is ToggleButton)
            {
                e.RoutedEvent = DropDownButtonClickEvent;
                RaiseEvent(e);
            }
        }

        public event RoutedEventHandler NewButtonClick
        {
            add { AddHandler(NewButtonClickEvent, value); }
            remove { RemoveHandler(NewButtonClickEvent, value); }
        }

        /// <summary>
        /// Same forwarding as the toggle click, limited to clicks whose original source is a
        /// Button.
        /// </summary>
        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Button)
            {
                e.RoutedEvent = NewButtonClickEvent;
                RaiseEvent(e);
            }
        }

        public event RoutedEventHandler ManageButtonClick
        {
            add { AddHandler(ManageButtonClickEvent, value); }
            remove { RemoveHandler(ManageButtonClickEvent, value); }
        }

        private void ManageButton_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Button)
            {
                e.RoutedEvent = ManageButtonClickEvent;
                RaiseEvent(e);
            }
        }

        public event SelectionChangedEventHandler DropDownListSelectionChanged
        {
            add { AddHandler(DropDownListSelectionChangedEvent, value); }
            remove { RemoveHandler(DropDownListSelectionChangedEvent, value); }
        }

        /// <summary>
        /// SelectionChanged bubbles, so a selector nested inside a list item could also reach this
        /// handler; the check lets through only selections raised by a ListBox.
        /// </summary>
        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource is ListBox)
            {
                e.RoutedEvent = DropDownListSelectionChangedEvent;
                RaiseEvent(e);
            }
        }

        /// <summary>
        /// Hidden keeps the buttons' layout space, unlike Collapsed, so the control keeps its size
        /// when the buttons are shown or hidden.
        /// </summary>
        public void SetLinkVsibility(bool IsVisible)
        {
            if (IsVisible)
            {
                NewButton.Visibility = Visibility.Visible;
                ManageButton.Visibility = Visibility.Visible;
            }
            else
            {
                NewButton.Visibility = Visibility.Hidden;
                ManageButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// FindResource looks up the element tree and the application resources, and it throws if
        /// CenteredItemsStyle is not found.
        /// </summary>
        public void SetCenterContainerStyle()
        {
            list.ItemContainerStyle = (Style)FindResource("CenteredItemsStyle");
        }

        /// <summary>
        /// Moves keyboard focus to the item under the mouse so that the focus highlight follows
        /// hovering. The sender must be a ListBoxItem, otherwise the as-cast yields null and the
        /// call throws.
        /// </summary>
        private void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as ListBoxItem).Focus();
        }        
    }
}
