// Stand-in for Add-in Express (AddinExpress.MSO): the Outlook event components (application events and
// folder item events) that the add-in 010 uses, connected to the Outlook object model handed to the module.
using System;
using System.ComponentModel;
using Microsoft.Office.Interop.Outlook;

namespace AddinExpress.MSO
{
    public delegate void ADXOlItem_EventHandler(object sender, object item);

    public enum ADXOlDefaultFolders { olFolderSentMail = 5 }

    public class ADXCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    /// <summary>Outlook application-level events, raised for the events selected in HandleEvents.</summary>
    public class ADXOutlookAppEvents : Component
    {
        [Flags]
        public enum HandledOutlookEvents { None = 0, ItemLoad = 1 }

        public ADXOutlookAppEvents(IContainer container)
        {
            container.Add(this);
        }

        public HandledOutlookEvents HandleEvents { get; set; }

        public event ADXOlItem_EventHandler ItemLoad;

        internal void Connect(object hostApplication)
        {
            var events = hostApplication as ApplicationEvents_11_Event;
            if (events != null && (HandleEvents & HandledOutlookEvents.ItemLoad) != 0)
                events.ItemLoad += item => ItemLoad?.Invoke(this, item);
        }
    }

    /// <summary>Events of the items of one Outlook folder; derived classes handle them.</summary>
    public abstract class ADXOutlookItemsEvents : IDisposable
    {
        private readonly ADXAddinModule _module;
        private MAPIFolder _folder;

        protected ADXOutlookItemsEvents(ADXAddinModule module)
        {
            _module = module;
        }

        public void ConnectTo(ADXOlDefaultFolders folder, bool eventClassReleasesComObject)
        {
            var application = (_Application)_module.HostApplication;
            _folder = application.GetNamespace("MAPI").GetDefaultFolder((OlDefaultFolders)(int)folder);
            _folder.Items.ItemAdd += OnItemAdd;
        }

        public void RemoveConnection()
        {
            if (_folder != null) _folder.Items.ItemAdd -= OnItemAdd;
            _folder = null;
        }

        public void Dispose()
        {
            RemoveConnection();
        }

        /// <summary>
        /// This stub connects only ItemAdd. ItemChange, ItemRemove, BeforeFolderMove and
        /// BeforeItemMove are never raised here, unlike in Add-in Express, whose folder item events
        /// class raises them for the connected folder.
        /// </summary>
        private void OnItemAdd(object item)
        {
            ItemAdd(item, _folder);
        }

        public abstract void ItemAdd(object item, object sourceFolder);
        public abstract void ProcessItemAdd(object item);
        public abstract void ItemChange(object item, object sourceFolder);
        public abstract void ItemRemove(object sourceFolder);
        public abstract void BeforeFolderMove(object moveTo, object sourceFolder, ADXCancelEventArgs e);
        public abstract void BeforeItemMove(object item, object moveTo, object sourceFolder, ADXCancelEventArgs e);
    }
}
