// Stand-in for the missing part of the preview-handler host library (Windows shell preview handlers,
// outside code that no registry serves): the description of which extensions a helper previews.
using System.Collections.Generic;

namespace PreviewHandlers
{
    public interface IPreviewHelper
    {
        /// <summary>Lowercase extensions without a dot.</summary>
        List<string> Extensions { get; set; }

        bool DoPreviewOnResize { get; set; }
    }
}
