// Stand-in for Add-in Express (AddinExpress.MSO): the add-in module base class. The members the add-ins
// 010 and 047 call, plus the side Office talks to (connection, start-up, shutdown, ribbon callbacks), which a
// host program calls the way Office would call a COM add-in.
using System;
using System.ComponentModel;
using System.Linq;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

    [Flags]
    public enum ADXOfficeHostApp { ohaExcel = 1, ohaWord = 2, ohaOutlook = 4, ohaPowerPoint = 8 }

    /// <summary>The control Office passes to a ribbon callback: the control's id and the window or selection it was used in.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
    }

    public class ADXAddinModule : Component
    {
        private static ADXAddinModule _currentInstance;

        public ADXAddinModule()
        {
            _currentInstance = this;
        }

        /// <summary>The module the host has created (one per host process).</summary>
        public static ADXAddinModule CurrentInstance { get { return _currentInstance; } }

        /// <summary>The host's Application object, handed over in OnConnection.</summary>
        public object HostApplication { get; private set; }

        public string AddinName { get; set; }
        public bool DisplayAlerts { get; set; }
        public bool RegisterForAllUsers { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }

        public event ADXEvents_EventHandler AddinStartupComplete;
        public event ADXEvents_EventHandler AddinBeginShutdown;

        public virtual IContainer GetContainer() { return null; }

        public virtual void UninstallControls() { }

        /// <summary>COM registration for Office (regasm). There is no COM registry to write to here.</summary>
        public static void ADXRegister(Type t) { }

        public static void ADXUnregister(Type t) { }

        #region What Office calls

        /// <summary>Office has loaded the add-in: hands over its Application object and connects the event components.</summary>
        public void OnConnection(object application)
        {
            HostApplication = application;
            foreach (var appEvents in Components().OfType<ADXOutlookAppEvents>())
                appEvents.Connect(application);
        }

        public void OnStartupComplete()
        {
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
        }

        public void OnBeginShutdown()
        {
            AddinBeginShutdown?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The onAction callback of a ribbon button or check box (pressed: the check box's new state).</summary>
        public void OnRibbonAction(IRibbonControl control, bool pressed)
        {
            var target = FindRibbonControl(control.Id);
            var checkBox = target as ADXRibbonCheckBox;
            if (checkBox != null)
            {
                checkBox.Pressed = pressed;
                checkBox.RaiseClick(control, pressed);
            }
            else ((ADXRibbonButton)target).RaiseClick(control, pressed);
        }

        /// <summary>The getPressed callback of a check box: the module may change the value in PropertyChanging.</summary>
        public bool OnRibbonGetPressed(IRibbonControl control)
        {
            var checkBox = (ADXRibbonCheckBox)FindRibbonControl(control.Id);
            return (bool)checkBox.RaisePropertyChanging(ADXRibbonControlPropertyType.Pressed, checkBox.Pressed, control.Context);
        }

        #endregion

        private ADXRibbonControl FindRibbonControl(string id)
        {
            var found = Components().OfType<ADXRibbonControl>().FirstOrDefault(c => c.Id == id);
            if (found == null) throw new ArgumentException("No ribbon control with id " + id, "id");
            return found;
        }

        private System.Collections.Generic.IEnumerable<IComponent> Components()
        {
            var container = GetContainer();
            return container == null ? Enumerable.Empty<IComponent>() : container.Components.Cast<IComponent>();
        }
    }
}
