namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents default settings for each page in a flow document.
	/// </summary>
	public class PdfFlowDocumentDefaults
	{
		/// <summary>
		/// The page defaults object is created once and never replaced, so callers change page
		/// settings through the returned instance rather than by assignment.
		/// </summary>
		private PdfFlowPageDefaults m_pageDefaults;
		private bool m_enableAutomaticTagging;

		/// <summary>
		/// Initializes a new instance of the PdfFlowDocumentDefaults class.
		/// </summary>
		public PdfFlowDocumentDefaults()
		{
			// PageDefaults has no setter, so this instance lives as long as the document defaults.
			m_pageDefaults = new PdfFlowPageDefaults();
		}

		/// <summary>
		/// Gets the defaults for new pages in the flow document.
		/// </summary>
		public PdfFlowPageDefaults PageDefaults
		{
			get
			{
				return m_pageDefaults;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the flow document should be internally tagged.
		/// </summary>
		/// <value><b>true</b> if the document should be internaly tagged; otherwise, <b>false</b>. The default value is <b>false</b>.</value>
		public bool EnableAutomaticTagging
		{
			get
			{
				return m_enableAutomaticTagging;
			}
			set
			{
				m_enableAutomaticTagging = value;
			}
		}
	}
}
