using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.LogicalStructure;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Form XObject: a self-contained piece of content (its own content stream, resources and
	/// bounding box) that can be drawn any number of times.
	/// </summary>
	public class PdfFormXObject : PdfContentStreamContainer
	{
		private PdfGraphics graphics;
		private PdfStructureElement structureElement;

		/// <summary>
		/// Creates an empty form XObject of the given size.
		/// </summary>
		public PdfFormXObject(double width, double height)
			: this(new PdfCosStream())
		{
			ContentStreamContainer[PdfNames.Type] = PdfNames.XObject;
			ContentStreamContainer[PdfNames.Subtype] = PdfNames.Form;
			ContentStreamContainer[PdfNames.BBox] = new PdfCosArray(0, 0, width, height);
		}

		internal PdfFormXObject(PdfCosStream formStream)
			: base(formStream)
		{
			if (formStream.InternalStream == null)
			{
				formStream.InternalStream = new PdfBlockStream();
			}
		}

		/// <summary>
		/// Wraps an image in a form of its logical size whose content draws the image turned and
		/// mirrored as its orientation says, so it shows upright.
		/// </summary>
		internal PdfFormXObject(PdfImage image)
			: this(image.LogicalWidth, image.LogicalHeight)
		{
			double w = image.LogicalWidth;
			double h = image.LogicalHeight;
			// Maps the image's unit square onto the form box for each stored orientation.
			double[] matrix;
			switch (image.Orientation)
			{
				case PdfImageOrientation.TopRight: matrix = new double[] { -w, 0, 0, h, w, 0 }; break;
				case PdfImageOrientation.BottomRight: matrix = new double[] { -w, 0, 0, -h, w, h }; break;
				case PdfImageOrientation.BottomLeft: matrix = new double[] { w, 0, 0, -h, 0, h }; break;
				case PdfImageOrientation.LeftTop: matrix = new double[] { 0, -h, -w, 0, w, h }; break;
				case PdfImageOrientation.RightTop: matrix = new double[] { 0, -h, w, 0, 0, h }; break;
				case PdfImageOrientation.RightBottom: matrix = new double[] { 0, h, w, 0, 0, 0 }; break;
				case PdfImageOrientation.LeftBottom: matrix = new double[] { 0, h, -w, 0, w, 0 }; break;
				default: matrix = new double[] { w, 0, 0, h, 0, 0 }; break;
			}
			string imageName = SortFunction(image.ImageStream);
			System.IO.Stream content = UnderlyingObject.InternalStream;
			Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(content, "q\n");
			Mivoza.Pdf.NetStandard.PdfTokenWriter.WriteNumbers(content, matrix);
			Mivoza.Pdf.NetStandard.PdfTokenWriter.Write(content, "cm\n" + imageName + " Do\nQ\n");
		}

		/// <summary>
		/// Gets the form stream.
		/// </summary>
		internal PdfCosStream UnderlyingObject
		{
			get { return ContentStreamContainer as PdfCosStream; }
		}

		/// <summary>
		/// Gets or sets the form's transparency group (its /Group entry); null when the form has
		/// none, and setting null removes the entry.
		/// </summary>
		internal PdfGroupXObject TransparencyGroup
		{
			get
			{
				PdfCosDictionary group = ContentStreamContainer[PdfNames.Group] as PdfCosDictionary;
				return group != null ? PdfGroupXObject.BatchBuildMenu(group) : null;
			}
			set
			{
				ContentStreamContainer[PdfNames.Group] = value != null ? value.CosDictionary : null;
			}
		}

		/// <summary>
		/// Gets the form matrix (its /Matrix entry), or null when the form has none.
		/// </summary>
		internal PdfMatrix Matrix
		{
			get
			{
				PdfCosArray cosMatrix = ContentStreamContainer[PdfNames.Matrix] as PdfCosArray;
				return cosMatrix != null ? new PdfMatrix(cosMatrix.ToDoubleArray()) : null;
			}
		}

		/// <summary>
		/// Gets the form stream as dictionary.
		/// </summary>
		public PdfCosDictionary CosDictionary
		{
			get { return ContentStreamContainer; }
		}

		/// <summary>
		/// Gets the graphics that draw into the form; the content goes directly into the form
		/// stream.
		/// </summary>
		public PdfGraphics Graphics
		{
			get
			{
				if (graphics == null)
				{
					graphics = new PdfGraphics(this);
					graphics.ContentStream = UnderlyingObject;
				}
				return graphics;
			}
		}

		/// <summary>
		/// Gets the width of the bounding box.
		/// </summary>
		public virtual double Width
		{
			get
			{
				PdfCosArray box = ContentStreamContainer[PdfNames.BBox] as PdfCosArray;
				return box != null ? Math.Abs(box.GetElementAsNumber(2) - box.GetElementAsNumber(0)) : 0;
			}
		}

		/// <summary>
		/// Gets the height of the bounding box.
		/// </summary>
		public virtual double Height
		{
			get
			{
				PdfCosArray box = ContentStreamContainer[PdfNames.BBox] as PdfCosArray;
				return box != null ? Math.Abs(box.GetElementAsNumber(3) - box.GetElementAsNumber(1)) : 0;
			}
		}

		/// <summary>
		/// Gets or sets the structure element the form's content belongs to (tagged PDF).
		/// </summary>
		public PdfStructureElement StructureElement
		{
			get { return structureElement; }
			set { structureElement = value; }
		}
	}
}
