namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents a header in a flow document.
	/// </summary>
	public class PdfFlowDocumentHeader
	{
		/// <summary>
		/// Created in the constructor and exposed read-only, so the content collection is never
		/// null.
		/// </summary>
		private PdfFlowContentCollection m_content;
		/// <summary>
		/// Stored without checks, so negative values are accepted as given.
		/// </summary>
		private double m_topMargin;
		private double m_extendLeft;
		private double m_extendRight;

		/// <summary>
		/// Initializes a new instance of the PdfFlowDocumentHeader class.
		/// </summary>
		public PdfFlowDocumentHeader()
		{
			m_content = new PdfFlowContentCollection();
		}

		/// <summary>
		/// Gets the header content.
		/// </summary>
		public PdfFlowContentCollection Content
		{
			get
			{
				return m_content;
			}
		}

		/// <summary>
		/// Gets or sets the top margin.
		/// </summary>
		public double TopMargin
		{
			get
			{
				return m_topMargin;
			}
			set
			{
				m_topMargin = value;
			}
		}

		/// <summary>
		/// Gets or sets the extend value to the left.
		/// </summary>
		public double ExtendLeft
		{
			get
			{
				return m_extendLeft;
			}
			set
			{
				m_extendLeft = value;
			}
		}

		/// <summary>
		/// Gets or sets the extend value to the right.
		/// </summary>
		public double ExtendRight
		{
			get
			{
				return m_extendRight;
			}
			set
			{
				m_extendRight = value;
			}
		}
	}
}
