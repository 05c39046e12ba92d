using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Class that holds options to control how form fields are filled by Mivoza.Pdf.
    /// </summary>
    public class PdfFormFillOptions
    {
		/// <summary>
		/// Defaults to true in the constructor.
		/// </summary>
		private bool paddingForMultilineTextBoxFields;

        public PdfFormFillOptions()
        {
            this.paddingForMultilineTextBoxFields = true;
        }

		/// <summary>
		/// Value indicating that Mivoza.Pdf should include line padding in the bounding box of the form field widgets for a multiline text box.
		/// </summary>
		public bool PaddingForMultilineTextBoxFields
        {
            get
            {
                return this.paddingForMultilineTextBoxFields;
            }

            set
            {
                this.paddingForMultilineTextBoxFields = value;
            }
        }
    }
}
