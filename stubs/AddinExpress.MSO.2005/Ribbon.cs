// Stand-in for Add-in Express (AddinExpress.MSO): the ribbon components the add-ins' designers create, with
// the properties they set and the events they handle.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    [Flags]
    public enum ADXRibbons
    {
        msrOutlookMailRead = 1, msrOutlookMailCompose = 2, msrOutlookAppointment = 4, msrOutlookExplorer = 8,
        adxrWord2007 = 16, adxrExcel2007 = 32, adxrPowerPoint2007 = 64
    }

    public enum ADXRibbonXControlSize { RibbonXControlSizeRegular = 0, RibbonXControlSizeLarge = 1, adxrxcsRegular = 0, adxrxcsLarge = 1 }

    public enum ADXRibbonControlPropertyType { Pressed }

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXRibbonPropertyChanging_EventHandler(object sender, ADXRibbonPropertyChangingEventArgs e);

    public class ADXRibbonPropertyChangingEventArgs : EventArgs
    {
        public ADXRibbonPropertyChangingEventArgs(ADXRibbonControlPropertyType propertyType, object value, object context)
        {
            PropertyType = propertyType;
            Value = value;
            Context = context;
        }

        public ADXRibbonControlPropertyType PropertyType { get; }
        public object Value { get; set; }
        public object Context { get; }
    }

    public class ADXRibbonControls : Collection<ADXRibbonControl> { }

    /// <summary>Common part of every ribbon component.</summary>
    public abstract class ADXRibbonControl : Component
    {
        protected ADXRibbonControl(IContainer container)
        {
            container.Add(this);
        }

        public string Id { get; set; }
        public string Caption { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public ADXRibbonControls Controls { get; } = new ADXRibbonControls();
        public bool Enabled { get; set; } = true;
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
    }

    public class ADXRibbonTab : ADXRibbonControl
    {
        public ADXRibbonTab(IContainer container) : base(container) { }
    }

    public class ADXRibbonGroup : ADXRibbonControl
    {
        public ADXRibbonGroup(IContainer container) : base(container) { }
    }

    public class ADXRibbonMenu : ADXRibbonControl
    {
        public ADXRibbonMenu(IContainer container) : base(container) { }
    }

    public class ADXRibbonContextMenu : ADXRibbonControl
    {
        public ADXRibbonContextMenu(IContainer container) : base(container) { }

        /// <summary>The Office context menus (idMso) the menu is added to.</summary>
        public StringCollection ContextMenuNames { get; } = new StringCollection();
    }

    public class ADXRibbonButton : ADXRibbonControl
    {
        public ADXRibbonButton(IContainer container) : base(container) { }

        public ADXRibbonXControlSize Size { get; set; }

        public event ADXRibbonOnAction_EventHandler OnClick;

        internal void RaiseClick(IRibbonControl control, bool pressed)
        {
            OnClick?.Invoke(this, control, pressed);
        }
    }

    public class ADXRibbonCheckBox : ADXRibbonControl
    {
        public ADXRibbonCheckBox(IContainer container) : base(container) { }

        public bool Pressed { get; set; }

        public event ADXRibbonOnAction_EventHandler OnClick;
        public event ADXRibbonPropertyChanging_EventHandler PropertyChanging;

        internal void RaiseClick(IRibbonControl control, bool pressed)
        {
            OnClick?.Invoke(this, control, pressed);
        }

        internal object RaisePropertyChanging(ADXRibbonControlPropertyType propertyType, object value, object context)
        {
            var e = new ADXRibbonPropertyChangingEventArgs(propertyType, value, context);
            PropertyChanging?.Invoke(this, e);
            return e.Value;
        }
    }
}
