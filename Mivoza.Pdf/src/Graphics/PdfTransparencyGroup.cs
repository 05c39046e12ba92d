/*
 * Transparency group settings kept in the cosGroup dictionary inherited from PdfGroupXObject. A
 * new group gets /S /Transparency, while the internal constructor wraps a parsed dictionary and
 * turns any /CS entry into a PdfColorSpace. ColorSpace, Isolated and Knockout write straight to
 * /CS, /I and /K.
 */
namespace Mivoza.Pdf.Graphics
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;

	public class PdfTransparencyGroup : PdfGroupXObject
	{
		#region Constructors

		public PdfTransparencyGroup()
		{
			this.cosGroup[PdfNames.S] = (PdfCosObject)PdfNames.Transparency;
		}

		internal PdfTransparencyGroup(PdfCosDictionary groupDictionary)
			: base(groupDictionary)
		{
			PdfCosObject cosColorSpace = groupDictionary[PdfNames.CS];

			if (cosColorSpace != null)
			{
				this.colorSpace = PdfColorSpace.CreateFromCosColorSpace(cosColorSpace);
			}
		}

		#endregion



		#region Properties

		private PdfColorSpace colorSpace;
		public PdfColorSpace ColorSpace
		{
			get
			{
				return this.colorSpace;
			}
			set
			{
				this.colorSpace = value;

				if (this.colorSpace != null)
				{
					this.cosGroup[PdfNames.CS] = this.colorSpace.ViewAssistant;
				}
				else
				{
					this.cosGroup[PdfNames.CS] = null;
				}
			}
		}

		public bool Isolated
		{
			get
			{
				// A missing /I entry reads as false, and a missing /K entry likewise reads as
				// false for Knockout.
				return this.cosGroup.GetKeyValueAsBool(PdfNames.I, false);
			}
			set
			{
				this.cosGroup[PdfNames.I] = (PdfCosObject)new PdfCosBoolean(value);
			}
		}

		public bool Knockout
		{
			get
			{
				return this.cosGroup.GetKeyValueAsBool(PdfNames.K, false);
			}
			set
			{
				this.cosGroup[PdfNames.K] = (PdfCosObject)new PdfCosBoolean(value);
			}
		}

		#endregion
	}
}
