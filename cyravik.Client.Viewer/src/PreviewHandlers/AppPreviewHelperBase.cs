/*
 * Holds a helper's handled file extensions and whether preview repeats on resize.
 */
using System.Collections.Generic;

namespace PreviewHandlers
{
    public abstract class AppPreviewHelperBase : IPreviewHelper
    {
        public List<string> Extensions { get; set; }

        public bool DoPreviewOnResize { get; set; }
    }
}
