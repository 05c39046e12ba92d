// Stand-in for NovaPDFComponent.BordersComponentNamespace (novaPDF SDK): border presets (width in
// thousandths of a millimetre, colour as a WPF colour string, style) and the atom that picks one, with its
// New / Manage buttons.
using System;
using System.Windows;
using System.Windows.Controls;
using WAFramework;

namespace NovaPDFComponent.BordersComponentNamespace
{
    public enum BorderStyle
    {
        Solid,
        Dashed
    }

    public class BordersPreset : Preset
    {
        public double BorderWidth { get; set; }

        public string BorderColor { get; set; }

        public BorderStyle BorderStyle { get; set; }
    }

    public class BordersComponent : Component
    {
        public BordersComponent()
        {
            GUID = new Guid("11a38b979dac4220807b107f3b313ace");
        }
    }

    public class BorderSelectionAtom : Atom
    {
        public event RoutedEventHandler PresetSelectionChanged;

        public event RoutedEventHandler NewButtonClick;

        public event RoutedEventHandler ManageButtonClick;

        public BorderSelectionAtom()
        {
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            ComboBox list = new ComboBox() { DisplayMemberPath = "Metadata.Name" };
            list.SetBinding(ItemsControl.ItemsSourceProperty, "Presets");
            list.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, "SelectedPreset");
            list.SelectionChanged += (s, e) => { if (PresetSelectionChanged != null) PresetSelectionChanged(this, new RoutedEventArgs()); };
            Button newButton = new Button() { Name = "NewButton", Content = "New" };
            newButton.Click += (s, e) => { if (NewButtonClick != null) NewButtonClick(this, e); };
            Button manageButton = new Button() { Name = "ManageButton", Content = "Manage" };
            manageButton.Click += (s, e) => { if (ManageButtonClick != null) ManageButtonClick(this, e); };
            panel.Children.Add(list);
            panel.Children.Add(newButton);
            panel.Children.Add(manageButton);
            Content = panel;
        }
    }

    public class BorderSelectionAtom2 : BorderSelectionAtom
    {
    }
}
