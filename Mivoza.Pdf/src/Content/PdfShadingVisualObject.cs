/*
 * Records a shading painted on a page, its resource identifier and the shading itself, with the
 * type fixed to Shading in the constructor. Its bounds fall back to the base class's empty
 * rectangle.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Content
{
	public class PdfShadingVisualObject : PdfVisualObject
	{
		#region Private fields.

		string _ShadingID;
		PdfShading _Shading;

		#endregion Private fields.

		#region Constructor.

		internal PdfShadingVisualObject(PdfContentStreamContainer owner)
			: base(owner)
		{
			_Type = PdfVisualObjectType.Shading;
		}
		#endregion Constructor.

		#region Public methods and properties.

		public string ShadingID
		{
			get
			{
				return _ShadingID;
			}
			internal set
			{
				_ShadingID = value;
			}
		}

		public PdfShading Shading
		{
			get
			{
				return _Shading;
			}
			internal set
			{
				_Shading = value;
			}
		}

		#endregion Public methods and properties.
	}
}
