using System;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents defaults values for a page in a flow document.
	/// </summary>
	public class PdfFlowPageDefaults
	{
		private double m_width;
		private double m_height;
		private int m_rotation;
		private PdfFlowContentMargins m_margins;

		/// <summary>
		/// Initializes a new instance of the PdfFlowPageDefaults class with letter page size.
		/// </summary>
		public PdfFlowPageDefaults()
			: this(612, 792)
		{ }

		/// <summary>
		/// Initializes a new instance of the PdfFlowPageDefaults class with specified size.
		/// </summary>
		/// <param name="width">The page width.</param>
		/// <param name="height">The page height.</param>
		public PdfFlowPageDefaults(double width, double height)
		{
			m_width = width;
			m_height = height;
			m_rotation = 0;
			// This is a half-inch margin on every side: 0.5 × 72 = 36 points.
			m_margins = new PdfFlowContentMargins(1 * 1.0 / 2 * 72);
		}

		/// <summary>
		/// Initializes a new instance of the PdfFlowPageDefaults class.
		/// </summary>
		/// <param name="source">The source.</param>
		public PdfFlowPageDefaults(PdfFlowPageDefaults source)
		{
			m_width = source.m_width;
			m_height = source.m_height;
			m_rotation = source.m_rotation;
			// The margins are copied so that a copy can be changed without affecting the source. A
			// null source throws.
			m_margins = new PdfFlowContentMargins(source.m_margins);
		}

		/// <summary>
		/// Gets or sets the page width.
		/// </summary>
		public double Width
		{
			get
			{
				return m_width;
			}
			set
			{
				m_width = value;
			}
		}

		/// <summary>
		/// Gets or set the page height.
		/// </summary>
		public double Height
		{
			get
			{
				return m_height;
			}
			set
			{
				m_height = value;
			}
		}

		/// <summary>
		/// Gets or sets the clockwise rotation of the page.
		/// </summary>
		/// <value>One of the next values 0, 90, 180 or 270. The default value is 0.</value>
		public int Rotation
		{
			get
			{
				return m_rotation;
			}
			set
			{
				// Only right-angle rotations are accepted, and any other value throws without
				// changing the current rotation.
				switch (value)
				{
					case 0:
					case 90:
					case 180:
					case 270:
						m_rotation = value;
						break;
					default:
						throw new ArgumentOutOfRangeException("Rotation");
				}
			}
		}

		/// <summary>
		/// Gets page content margins.
		/// </summary>
		public PdfFlowContentMargins Margins
		{
			get
			{
				return m_margins;
			}
		}
	}
}
