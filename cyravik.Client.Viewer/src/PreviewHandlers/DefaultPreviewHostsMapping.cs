/*
 * Builds the host mapping list once, in the static constructor, with a single entry: a
 * DefaultPreviewHandlerHost paired with a null extension list and true. The public setter lets
 * callers replace the whole list.
 */
using System;
using System.Collections.Generic;

namespace PreviewHandlers
{
    public static class DefaultPreviewHostsMapping
    {
        public static List<Tuple<PreviewHandlerHostBase, List<string>, bool>> PreviewHostsMapping { get; set; }

        static DefaultPreviewHostsMapping()
        {
            PreviewHostsMapping = new List<Tuple<PreviewHandlerHostBase, List<string>, bool>>();

            var defaultHost = new DefaultPreviewHandlerHost();
            var defaultHostTuple = new Tuple<PreviewHandlerHostBase, List<string>, bool>(defaultHost, null, true);
            PreviewHostsMapping.Add(defaultHostTuple);
        }
    }
}
