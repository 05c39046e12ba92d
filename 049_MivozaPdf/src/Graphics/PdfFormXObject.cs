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
		/// Gets the form stream.
		/// </summary>
		internal PdfCosStream UnderlyingObject
		{
			get { return ContentStreamContainer as PdfCosStream; }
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
					graphics.SaveToolbar = UnderlyingObject;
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
