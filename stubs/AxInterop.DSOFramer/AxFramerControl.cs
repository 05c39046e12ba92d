// Stand-in for the DSOFramer ActiveX control wrapper (AxDSOFramer.AxFramerControl). The real control
// embeds an Office application; Office is a host that is not here, so this plain stand-in keeps the
// settings and the opened document's name and shows an empty area.
using System.Windows.Forms;
using DSOFramer;

namespace AxDSOFramer
{
    public class AxFramerControl : Control
    {
        public new dsoBorderStyle BorderStyle { get; set; }
        public bool Toolbars { get; set; }
        public bool Titlebar { get; set; }
        public bool Menubar { get; set; }
        public bool EventsEnabled { get; set; }
        public dsoActivationPolicy ActivationPolicy { get; set; }
        public bool MenuAccelerators { get; set; }

        /// <summary>The document opened last, or null.</summary>
        public object DocumentName { get; private set; }

        public virtual void Open(object document, object readOnly, object progId, object webUsername, object webPassword)
        {
            this.DocumentName = document;
        }

        public virtual void Close()
        {
            this.DocumentName = null;
        }

        public virtual void PrintOut(object promptUser, object printerName, object copies, object from, object to, object outputFile)
        {
        }
    }
}
