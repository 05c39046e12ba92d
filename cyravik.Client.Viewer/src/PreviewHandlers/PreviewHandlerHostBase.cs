/*
 * Windows Forms control base for preview hosts; Open reports false unless a subclass overrides it.
 */
using System.Windows.Forms;

namespace PreviewHandlers
{
    public class PreviewHandlerHostBase : Control, IPreviewHandlerHost
    {
        public virtual bool Open(string filename)
        {
            return false;
        }
    }
}
