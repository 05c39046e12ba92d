using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents an image in a flow document.
	/// </summary>
	public class PdfFlowImageContent : PdfFlowContent
	{
		private PdfImage m_image;
		/// <summary>
		/// m_state holds the latest result of Layout: 1 means it fits and -1 means it
		/// does not fit on the first try.
		/// </summary>
		private int m_state;
		/// <summary>
		/// m_line counts placement attempts since the last ResetLayout. Only the first attempt can
		/// report a failure to fit.
		/// </summary>
		private int m_line;
		private bool m_sizeIsRelativeToAvailableSpace;
		private double m_imageWidth;
		private double m_imageHeight;
		private PdfGraphicAlign m_horizontalAlign;
		private PdfGraphicAlign m_verticalAlign;

		/// <summary>
		/// Initializes a new instance of the PdfFlowImageContent class.
		/// </summary>
		/// <param name="image">The image.</param>
		public PdfFlowImageContent(PdfImage image)
			: this(image, 0, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfFlowImageContent class.
		/// </summary>
		/// <param name="image">The image.</param>
		/// <param name="imageWidth">Width of the image in logical units or percentage if SizeIsRelativeToAvailableSpace is true.</param>
		/// <param name="imageHeight">Height of the image in logical units or percentage if SizeIsRelativeToAvailableSpace is true.</param>
		public PdfFlowImageContent(PdfImage image, double imageWidth, double imageHeight)
		{
			// The constructor does not apply the negative checks of the ImageWidth and ImageHeight
			// setters. Any value is stored as given.
			if (image == null)
			{
				throw new System.ArgumentNullException("image");
			}

			m_image = image;
			m_imageWidth = imageWidth;
			m_imageHeight = imageHeight;
			m_line = 0;
			m_sizeIsRelativeToAvailableSpace = false;
			m_horizontalAlign = PdfGraphicAlign.Near;
			m_verticalAlign = PdfGraphicAlign.Near;
		}

		/// <summary>
		/// Gets or sets a value indicating whether size is relative to an available space.
		/// </summary>
		/// <value><b>true</b> if the size is relative to an available space; otherwise, <b>false</b>. The default value is <b>false</b>.</value>
		public bool SizeIsRelativeToAvailableSpace
		{
			get
			{
				return m_sizeIsRelativeToAvailableSpace;
			}
			set
			{
				m_sizeIsRelativeToAvailableSpace = value;
			}
		}

		/// <summary>
		/// Gets or sets the image width.
		/// </summary>
		/// <value>The image width in logical units or percentage if SizeIsRelativeToAvailableSpace is true.</value>
		public double ImageWidth
		{
			get
			{
				return m_imageWidth;
			}
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentOutOfRangeException("Width");
				}
				m_imageWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets the image height.
		/// </summary>
		/// <value>The image height in logical units or percentage if SizeIsRelativeToAvailableSpace is true.</value>
		public double ImageHeight
		{
			get
			{
				return m_imageHeight;
			}
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentOutOfRangeException("Height");
				}
				m_imageHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets horizontal alignment of image object relative to the available document content area.
		/// </summary>
		public PdfGraphicAlign HorizontalAlign
		{
			get
			{
				return m_horizontalAlign;
			}
			set
			{
				m_horizontalAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets vertical alignment of image object relative to the available document content area.
		/// </summary>
		public PdfGraphicAlign VerticalAlign
		{
			get
			{
				return m_verticalAlign;
			}
			set
			{
				m_verticalAlign = value;
			}
		}

		/// <summary>
		/// Gets the content height based on specified width.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <returns>Content height.</returns>
		public override double GetContentHeight(double width)
		{
			// The result is cached for the last width, so repeated calls with the same width skip
			// the layout pass.
			if (widthForContentHeight != width)
			{
				widthForContentHeight = width;

				double dummy = 0;
				PdfVisualRectangle[] contentRectangles = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

				ResetLayout();

				// The height limit is effectively unbounded, so only the width limits the measured
				// size. The outer rectangle at index 2, which includes the margins, gives the
				// height.
				int contentMove = Layout(0, 0, width, 999999999, contentRectangles, ref dummy);

				// The attempt counter is reset so that the next real placement counts as a first
				// attempt again.
				m_line = 0;
				contentHeight = contentRectangles[2].Height;
			}
			return contentHeight;
		}

		internal override PdfGraphicAlign TestNetwork()
		{
			return m_horizontalAlign;
		}

		internal override PdfFlowContent[] Split(double width, double height)
		{
			// The image cannot be split. It moves whole into slot 0 when it fits, or is deferred
			// whole to slot 1.
			PdfFlowContent[] contentDivision = new PdfFlowContent[2];
			double dummy = 0;
			PdfVisualRectangle[] contentRectangles = new PdfVisualRectangle[] { new PdfVisualRectangle(), new PdfVisualRectangle(), new PdfVisualRectangle() };

			int contentMove = Layout(0, 0, width, height, contentRectangles, ref dummy);

			if (contentMove == 1)
			{
				m_line = 0;
				contentDivision[0] = this;
				contentDivision[1] = null;
			}
			else
			{
				contentDivision[0] = null;
				contentDivision[1] = this;
			}

			return contentDivision;
		}

		internal override void ResetLayout()
		{
			m_line = 0;
		}

		internal override int Layout(double left, double top, double width, double height, PdfVisualRectangle[] contentRectangles, ref double placeHeightIncrements)
		{
			PdfPoint location = new PdfPoint();
			PdfSize imageSize = new PdfSize();
			PdfPoint actualContentLocation = new PdfPoint();
			PdfSize actualContentSize = new PdfSize();

			// This is reset on each call so that a stale increment is never reported.
			placeHeightIncrements = 0;

			m_line++;

			// The aspect ratio is width over height. An image with zero height would give an
			// infinite ratio.
			double ratio = m_image.Width * 1.0 / m_image.Height;

			if (m_imageWidth == 0 && m_imageHeight == 0)
			{
				double availableWidth = width - InnerMargins.Left - InnerMargins.Right - OuterMargins.Left - OuterMargins.Right;
				double availableHeight = height - InnerMargins.Top - InnerMargins.Bottom - OuterMargins.Top - OuterMargins.Bottom;

				imageSize.Width = availableWidth;
				imageSize.Height = availableHeight;

				// The image is fitted inside the available box. For example, with a ratio of 2 and
				// a 400 by 150 box, the height from the width would be 200, which is more than
				// 150, so the size becomes 300 by 150.
				double calcHeight = availableWidth / ratio;
				if (calcHeight > availableHeight)
				{
					imageSize.Width = availableHeight * ratio;
				}
				else
				{
					imageSize.Height = calcHeight;
				}
			}
			else
			{
				if (m_sizeIsRelativeToAvailableSpace)
				{
					// Relative sizes are percentages of the whole width and height, taken before
					// the margins are removed. For example, 50 of 400 gives 200.
					imageSize.Width = width * m_imageWidth / 100;
					imageSize.Height = height * m_imageHeight / 100;
				}
				else
				{
					imageSize.Width = m_imageWidth;
					imageSize.Height = m_imageHeight;
				}

				// When only one dimension is given, the other is derived from the aspect ratio.
				if (m_imageHeight == 0)
				{
					imageSize.Height = imageSize.Width / ratio;
				}
				else if (m_imageWidth == 0)
				{
					imageSize.Width = imageSize.Height * ratio;
				}
			}

			m_state = 1;
			// Overflow is reported only on the first attempt. Later attempts are placed even when
			// they are too big, which prevents an endless deferral.
			if (imageSize.Width + InnerMargins.Left + InnerMargins.Right + OuterMargins.Left + OuterMargins.Right > width)
			{
				if (m_line == 1)
				{
					m_state = -1;
				}
			}
			else
			{
				// The bottom margins are not counted in this height check, but they are counted in
				// the placement increment.
				if (imageSize.Height + InnerMargins.Top + OuterMargins.Top > height && m_line == 1)
				{
					m_state = -1;
				}
			}

			actualContentSize.Width = imageSize.Width + InnerMargins.Left + InnerMargins.Right;
			actualContentSize.Height = imageSize.Height + InnerMargins.Top + InnerMargins.Bottom;

			switch (m_horizontalAlign)
			{
				case PdfGraphicAlign.Near: location.X = OuterMargins.Left + InnerMargins.Left; break;
				case PdfGraphicAlign.Center:
					// Centering uses the whole width and ignores the margins, then clamps so the
					// image never starts left of the left margins.
					location.X = (width - imageSize.Width) / 2;
					if (location.X < InnerMargins.Left + OuterMargins.Left)
					{
						location.X = InnerMargins.Left + OuterMargins.Left;
					}
					break;
				case PdfGraphicAlign.Far: location.X = width - imageSize.Width - InnerMargins.Right - OuterMargins.Right; break;
			}

			switch (m_verticalAlign)
			{
				case PdfGraphicAlign.Near:
					location.Y = OuterMargins.Top + InnerMargins.Top;
					// Near alignment consumes only the image's own height plus its margins. Center
					// and Far consume the whole available height.
					placeHeightIncrements = imageSize.Height + InnerMargins.Top + InnerMargins.Bottom + OuterMargins.Top + OuterMargins.Bottom;
					break;
				case PdfGraphicAlign.Center:
					location.Y = (height - imageSize.Height) / 2;
					if (location.Y < InnerMargins.Top + OuterMargins.Top)
					{
						location.Y = InnerMargins.Top + OuterMargins.Top;
					}
					placeHeightIncrements = height;
					break;
				case PdfGraphicAlign.Far:
					location.Y = height - imageSize.Height - InnerMargins.Bottom - OuterMargins.Bottom;
					placeHeightIncrements = height;
					break;
			}

			actualContentLocation.X = location.X - InnerMargins.Left;
			actualContentLocation.Y = location.Y - InnerMargins.Top;

			// Index 0 is the image itself, index 1 adds the inner margins, and index 2 also adds
			// the outer margins. Drawing and measuring rely on this order.
			contentRectangles[0].Left = left + location.X;
			contentRectangles[0].Top = top + location.Y;
			contentRectangles[0].Width = imageSize.Width;
			contentRectangles[0].Height = imageSize.Height;

			contentRectangles[1].Left = left + actualContentLocation.X;
			contentRectangles[1].Top = top + actualContentLocation.Y;
			contentRectangles[1].Width = actualContentSize.Width;
			contentRectangles[1].Height = actualContentSize.Height;

			contentRectangles[2].Left = left + actualContentLocation.X - OuterMargins.Left;
			contentRectangles[2].Top = top + actualContentLocation.Y - OuterMargins.Top;
			contentRectangles[2].Width = actualContentSize.Width + OuterMargins.Left + OuterMargins.Right;
			contentRectangles[2].Height = actualContentSize.Height + OuterMargins.Top + OuterMargins.Bottom;

			return m_state;
		}

		internal override void DrawContent(PdfGraphics graphics, double left, double top, double width, double height, PdfVisualRectangle[] contentRectangles)
		{
			// This assumes the graphics object is page graphics. Any other kind makes the cast
			// return null.
			OnBeforeContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, contentRectangles);

			if (Background != null)
			{
				// The background is marked as an artifact so it stays outside the tagged
				// structure.
				graphics.BeginArtifactMarkedContent();
				graphics.DrawRectangle(Background, contentRectangles[1].Left, contentRectangles[1].Top, contentRectangles[1].Width, contentRectangles[1].Height);
				graphics.EndMarkedContent();
			}

			if (structureElement != null)
			{
				if (structureElement.GenerateMarkedContentSequence)
				{
					graphics.BeginStructureElement(structureElement);
				}

				// When the structure element's children are an object reference, the image is
				// mapped to this element and the reference is tied to the current page.
				PdfObjectReference refContent = (structureElement.Children as PdfObjectReference);

				if (refContent != null)
				{
					((graphics.GraphicsContainer as PdfPage)).Document.StructureTree.MapObjectReference(m_image, structureElement);
					refContent.Page = graphics.GraphicsContainer as PdfPage;
				}
			}

			graphics.DrawImage(m_image, contentRectangles[0].Left, contentRectangles[0].Top, contentRectangles[0].Width, contentRectangles[0].Height);

			if (structureElement != null)
			{
				if (structureElement.GenerateMarkedContentSequence)
				{
					graphics.EndStructureElement();
				}
			}

			OnAfterContentDraw((graphics as PdfPageGraphics).GraphicsContainer as PdfPage, contentRectangles);
		}

		internal override void AppendStructure(PdfStructureElement containerStructureElement)
		{
			// The element already set on the content comes first, then the image's own element,
			// and finally a new "Figure" element.
			if (structureElement == null)
			{
				structureElement = m_image.StructureElement;
			}

			if (structureElement == null)
			{
				structureElement = new PdfStructureElement("Figure");
			}

			// When the content's element differs from the image's, the image's element is nested
			// beneath it so that it is not lost.
			if (structureElement != m_image.StructureElement)
			{
				if (m_image.StructureElement != null)
				{
					structureElement.AppendChild(m_image.StructureElement);
				}
			}

			containerStructureElement.AppendChild(structureElement);
		}
	}
}
