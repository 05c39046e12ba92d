using System;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents page event arguments.
	/// </summary>
	public class PdfFlowPageEventArgs : EventArgs
	{
		/// <summary>
		/// The page is fixed at construction, and the arguments expose it read-only.
		/// </summary>
		private PdfPage m_page;

		internal PdfFlowPageEventArgs(PdfPage page)
		{
			m_page = page;
		}

		/// <summary>
		/// Gets the current page.
		/// </summary>
		public PdfPage Page
		{
			get
			{
				return m_page;
			}
		}
	}
}
