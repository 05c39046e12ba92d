namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents headers and footers in a flow document.
	/// </summary>
	public class PdfFlowDocumentHeadersFooters
	{
		/// <summary>
		/// All six slots start null, and a null slot is returned as it is by GetCurrentHeader and
		/// GetCurrentFooter.
		/// </summary>
		private PdfFlowDocumentHeader m_mainHeader;
		private PdfFlowDocumentHeader m_evenPagesHeader;
		private PdfFlowDocumentHeader m_firstPageHeader;
		private PdfFlowDocumentFooter m_mainFooter;
		private PdfFlowDocumentFooter m_evenPagesFooter;
		private PdfFlowDocumentFooter m_firstPageFooter;

		/// <summary>
		/// Initializes a new instance of the PdfFlowDocumentHeadersFooters class.
		/// </summary>
		public PdfFlowDocumentHeadersFooters()
		{
		}

		/// <summary>
		/// Gets or sets the main header.
		/// </summary>
		public PdfFlowDocumentHeader MainHeader
		{
			get
			{
				return m_mainHeader;
			}
			set
			{
				// Setting the main header overwrites the even-page and first-page headers too, so
				// set MainHeader first and the specific headers after it. The reverse order
				// discards the specific ones.
				m_mainHeader = value;
				m_evenPagesHeader = value;
				m_firstPageHeader = value;
			}
		}

		/// <summary>
		/// Gets or sets the header for even pages.
		/// </summary>
		public PdfFlowDocumentHeader EvenPagesHeader
		{
			get
			{
				return m_evenPagesHeader;
			}
			set
			{
				m_evenPagesHeader = value;
			}
		}

		/// <summary>
		/// Gets or sets the header for the first page.
		/// </summary>
		public PdfFlowDocumentHeader FirstPageHeader
		{
			get
			{
				return m_firstPageHeader;
			}
			set
			{
				m_firstPageHeader = value;
			}
		}

		/// <summary>
		/// Gets or sets the main footer.
		/// </summary>
		public PdfFlowDocumentFooter MainFooter
		{
			get
			{
				return m_mainFooter;
			}
			set
			{
				// Like MainHeader, this overwrites the even-page and first-page footers, so set it
				// before the specific footers.
				m_mainFooter = value;
				m_evenPagesFooter = value;
				m_firstPageFooter = value;
			}
		}

		/// <summary>
		/// Gets or sets the footer for even pages.
		/// </summary>
		public PdfFlowDocumentFooter EvenPagesFooter
		{
			get
			{
				return m_evenPagesFooter;
			}
			set
			{
				m_evenPagesFooter = value;
			}
		}

		/// <summary>
		/// Gets or sets the footer for the first page.
		/// </summary>
		public PdfFlowDocumentFooter FirstPageFooter
		{
			get
			{
				return m_firstPageFooter;
			}
			set
			{
				m_firstPageFooter = value;
			}
		}

		/// <summary>
		/// The first-page header takes priority over the even-page one. A page that is both first
		/// and even gets the first-page header, and neither flag selects the main header.
		/// </summary>
		internal PdfFlowDocumentHeader GetCurrentHeader(bool firstPage, bool evenPage)
		{
			PdfFlowDocumentHeader header = m_mainHeader;

			if (firstPage)
			{
				header = m_firstPageHeader;
			}
			else if (evenPage)
			{
				header = m_evenPagesHeader;
			}

			return header;
		}

		/// <summary>
		/// The same priority as GetCurrentHeader: the first page wins over even pages, otherwise
		/// the main footer is used.
		/// </summary>
		internal PdfFlowDocumentFooter GetCurrentFooter(bool firstPage, bool evenPage)
		{
			PdfFlowDocumentFooter footer = m_mainFooter;

			if (firstPage)
			{
				footer = m_firstPageFooter;
			}
			else if (evenPage)
			{
				footer = m_evenPagesFooter;
			}

			return footer;
		}
	}
}
