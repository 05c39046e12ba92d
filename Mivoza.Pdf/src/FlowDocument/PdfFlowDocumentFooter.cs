namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents a footer in a flow document.
	/// </summary>
	public class PdfFlowDocumentFooter
	{
		/// <summary>
		/// Created in the constructor and exposed read-only, so the content collection is never
		/// null.
		/// </summary>
		private PdfFlowContentCollection m_content;
		/// <summary>
		/// Stored without checks, so negative values are accepted as given.
		/// </summary>
		private double m_bottomMargin;
		private double m_extendLeft;
		private double m_extendRight;

		/// <summary>
		/// Initializes a new instance of the PdfFlowDocumentFooter class.
		/// </summary>
		public PdfFlowDocumentFooter()
		{
			m_content = new PdfFlowContentCollection();
		}

		/// <summary>
		/// Gets the footer content.
		/// </summary>
		public PdfFlowContentCollection Content
		{
			get
			{
				return m_content;
			}
		}

		/// <summary>
		/// Gets or sets the bottom margin.
		/// </summary>
		public double BottomMargin
		{
			get
			{
				return m_bottomMargin;
			}
			set
			{
				m_bottomMargin = value;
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
