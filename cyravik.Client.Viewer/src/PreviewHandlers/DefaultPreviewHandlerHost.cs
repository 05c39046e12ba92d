// Stand-in for the preview-handler host library's DefaultPreviewHandlerHost (outside code that no
// registry serves). The real host asks the Windows shell for the preview handler registered for the
// file's extension and lets it draw into this control. The Windows shell is a host that is not here:
// this plain stand-in finds no preview handler, so Open reports failure and the control stays empty.
namespace PreviewHandlers
{
    public class DefaultPreviewHandlerHost : PreviewHandlerHostBase
    {
        /// <summary>The file given to the last Open, or null after UnloadPreviewHandler.</summary>
        public string FileName { get; private set; }

        public override bool Open(string filename)
        {
            this.UnloadPreviewHandler();
            this.FileName = filename;
            return base.Open(filename);
        }

        public void UnloadPreviewHandler()
        {
            this.FileName = null;
        }
    }
}
