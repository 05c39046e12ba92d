/*
 * Keeps at most one insertion marker on a layer, replacing it only when the target element or edge
 * changes, or after the marker has been cleared.
 */
using System.Windows;
using System.Windows.Documents;

namespace cyravik.Client.ScanModule.UI
{
    class ThumbnailListViewAdornerManager
    {
        private AdornerLayer adornerLayer;
        private ThumbnailListViewAdorner adorner;
        /// <summary>
        /// Set by Clear so that, after a drag leaves or drops, the next Update builds a new marker
        /// even for the same element and edge, because the old one is off the layer.
        /// </summary>
        private bool shouldCreateNewAdorner = false;

        internal ThumbnailListViewAdornerManager(AdornerLayer layer)
        {
            adornerLayer = layer;
        }

        internal void Update(UIElement adornedElement, bool isAboveElement)
        {
            if (adorner != null && !shouldCreateNewAdorner)
            {
                if (adorner.AdornedElement == adornedElement
                    && adorner.IsAboveElement == isAboveElement)
                    return;
            }

            Clear();

            adorner = new ThumbnailListViewAdorner(adornedElement, adornerLayer);
            adorner.IsAboveElement = isAboveElement;

            adorner.Update();
            shouldCreateNewAdorner = false;
        }

        internal void Clear()
        {
            if (adorner != null)
            {
                adorner.Remove();
                shouldCreateNewAdorner = true;
            }
        }
    }
}
