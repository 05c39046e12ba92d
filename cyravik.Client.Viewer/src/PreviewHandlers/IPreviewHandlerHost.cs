// Stand-in for the missing part of the preview-handler host library (Windows shell preview handlers,
// outside code that no registry serves): a control that shows a file through a preview handler.
namespace PreviewHandlers
{
    public interface IPreviewHandlerHost
    {
        /// <summary>Shows the file; false when no preview handler could show it.</summary>
        bool Open(string filename);
    }
}
