/*
 * Describes a form XObject drawn on a page. The owner passes through to the base visual object,
 * and the constructor fixes the object type to FormXObject. Internal setters let code in this
 * assembly fill in the identifier, size, nested visual objects, placed corners and transparency
 * group. Its visual bounds come from the corner points, not from Width and Height.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfFormXObjectVisualObject : PdfVisualObject
	{
		#region Private fields.

		string _FormXObjectID;
		double _Width;
		double _Height;
		PdfVisualObjectCollection _VisualObjects;
		/// <summary>
		/// Corner points of the form as placed. VisualBounds derives its rectangle from these, so
		/// they must be assigned before the bounds are read.
		/// </summary>
		PdfPoint[] _FormXObjectCorners;
		PdfGroupXObject _TransparencyGroup;

		#endregion Private fields.

		#region Constructor.

		internal PdfFormXObjectVisualObject(PdfContentStreamContainer owner)
			: base(owner)
		{
			_Type = PdfVisualObjectType.FormXObject;
		}
		#endregion Constructor.

		#region Public methods and properties.

		public string FormXObjectID
		{
			get
			{
				return _FormXObjectID;
			}
			internal set
			{
				_FormXObjectID = value;
			}
		}

		public double Width
		{
			get
			{
				return _Width;
			}
			internal set
			{
				_Width = value;
			}
		}

		public double Height
		{
			get
			{
				return _Height;
			}
			internal set
			{
				_Height = value;
			}
		}

		public PdfVisualObjectCollection VisualObjects
		{
			get
			{
				return _VisualObjects;
			}
			internal set
			{
				_VisualObjects = value;
			}
		}

		public PdfPoint[] FormXObjectCorners
		{
			get
			{
				return _FormXObjectCorners;
			}
			internal set
			{
				_FormXObjectCorners = value;
			}
		}

		public PdfGroupXObject TransparencyGroup
		{
			get
			{
				return _TransparencyGroup;
			}
			internal set
			{
				_TransparencyGroup = value;
			}
		}

		public override PdfVisualRectangle VisualBounds
		{
			get
			{
				return Mivoza.Pdf.NetStandard.MathHelper.BoundingBox(_FormXObjectCorners);
			}
		}

		#endregion Public methods and properties.
	}
}
