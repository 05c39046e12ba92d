/*
 * Finds the first helper, in list order, whose extension list contains the given extension. The
 * extension is first lowercased and has every dot removed. Returns null when no helper matches.
 */
using System;
using System.Collections.Generic;

namespace PreviewHandlers
{
    public class PreviewAppDescriptionFactory
    {
        public static IPreviewHelper Create(string extension, List<IPreviewHelper> previewAppDescriptions)
        {
            IPreviewHelper desc = null;
            // Example: ".PDF" becomes "pdf", so stored extensions must be lowercase and dotless to
            // match.
            string newExt = extension.ToLower().Replace(".", string.Empty);

            // Search in provided extensions.
            foreach (var d in previewAppDescriptions)
            {
                foreach (var e in d.Extensions)
                {
                    if (newExt == e)
                    {
                        desc = d;
                        break;
                    }
                }
                if (desc != null)
                {
                    break;
                }
            }

            return desc;
        }
    }
}
