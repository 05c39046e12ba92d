/*
 * Represents a popup annotation that keeps a two-way link to the annotation it belongs to. The
 * Parent setter keeps both sides of that link in step. The internal methods set or clear the
 * dictionary Parent entry together with the field, without touching the parent's Popup.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Represents a popup annotation.
    /// </summary>
    public class PdfPopupAnnotation : PdfAnnotation
    {
        #region members :
        private PdfAnnotation parent;
        #endregion

        #region ctor :
        /// <summary>
        /// Creates new instance of the PdfPopupAnnotation class.
        /// </summary>
        public PdfPopupAnnotation()
        {
            AnnotationDictionary[PdfNames.Subtype] = PdfNames.Popup;
            // A new popup gets a default 20x20 Rect at the page origin.
            AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 20, 20 });
            this.annotationType = PdfAnnotationType.Popup;
        }
        #endregion

        internal PdfPopupAnnotation(PdfCosDictionary variableToken)
            : base(variableToken)
        {
            this.annotationType = PdfAnnotationType.Popup;
        }

        #region public PdfAnnotation Parent { get; set; }
        /// <summary>
        /// Gets or sets the parent annotation with which this popup annotation is associated.
        /// </summary>
        public PdfAnnotation Parent
        {
            get { return this.parent; }
            set
            {
                // The old parent is detached first, so it no longer points at this popup. The new
                // parent then gets this popup. This setter does not write the dictionary Parent
                // entry.
                if (this.parent != null)
                {
                    this.parent.Popup = null;
                }

                this.parent = value;
                if (this.parent != null)
                {
                    this.parent.Popup = this;
                }
            }
        }
        #endregion

        internal void SortMemory()
        {
            // Clears both the dictionary Parent entry and the field, leaving the former parent's
            // Popup unchanged.
            AnnotationDictionary[PdfNames.Parent] = null;
            this.parent = null;
        }

        internal void FreeStore(PdfAnnotation variableToken)
        {
            // Stores the parent's dictionary as the Parent entry and keeps the object in the
            // field. Unlike the Parent setter, it does not set the parent's Popup.
            AnnotationDictionary[PdfNames.Parent] = variableToken.AnnotationDictionary;
            this.parent = variableToken;
        }
    }
}
