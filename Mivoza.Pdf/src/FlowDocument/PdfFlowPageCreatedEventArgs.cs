namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents created page event arguments.
	/// </summary>
	public class PdfFlowPageCreatedEventArgs : PdfFlowPageEventArgs
	{
		/// <summary>
		/// These are the defaults in effect for the page just created, passed in by the flow
		/// document.
		/// </summary>
		private PdfFlowPageDefaults m_pageDefaults;

		internal PdfFlowPageCreatedEventArgs(PdfPage page, PdfFlowPageDefaults pageDefaults)
			: base(page)
		{
			m_pageDefaults = pageDefaults;
		}

		/// <summary>
		/// Gets the defaults values for the created page.
		/// </summary>
		public PdfFlowPageDefaults PageDefaults
		{
			get
			{
				return m_pageDefaults;
			}
		}
	}
}
