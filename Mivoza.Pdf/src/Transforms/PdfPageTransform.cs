using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Transforms
{
    /// <summary>
    /// Base class of the page transforms: a PdfPageTransformer hands every content stream
    /// operator of a page to TransformOperator, which writes the operators that replace it.
    /// </summary>
    public abstract class PdfPageTransform
    {
        private PdfContentStreamContainer context;

        /// <summary>
        /// Buffer for one pixel of image data (up to 32 colour components) that the image
        /// transforms read and convert in place.
        /// </summary>
        internal byte[] workBuffer = new byte[32];

        /// <summary>
        /// Initializes a new instance of the PdfPageTransform class.
        /// </summary>
        protected PdfPageTransform()
        {
        }

        /// <summary>
        /// Gets the page (or form) whose content is being transformed.
        /// </summary>
        protected PdfContentStreamContainer Context
        {
            get { return context; }
        }

        /// <summary>
        /// Writes the operators that replace the input operator; the base class keeps it as is.
        /// </summary>
        /// <param name="input">Input operator.</param>
        /// <param name="output">List of output operators.</param>
        protected virtual void TransformOperator(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            output.Add(input);
        }

        /// <summary>
        /// Transforms a shading of the page's resources; the base class leaves it unchanged.
        /// </summary>
        protected virtual void TransformShading(PdfShading shading)
        {
        }

        /// <summary>
        /// Runs once after all operators of the page have been transformed.
        /// </summary>
        protected virtual void CleanUp()
        {
        }

        internal PdfContentStreamContainer ConnectRegistry
        {
            get { return context; }
            set { context = value; }
        }

        internal void DisconnectSelection(PdfContentStreamOperator input, List<PdfContentStreamOperator> output)
        {
            TransformOperator(input, output);
        }

        internal void UpdateActivator(PdfShading shading)
        {
            TransformShading(shading);
        }

        internal void SaveToolbar()
        {
            CleanUp();
        }
    }
}
