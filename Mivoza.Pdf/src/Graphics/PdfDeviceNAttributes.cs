/*
 * Wraps a COS dictionary of DeviceN attributes. The public constructor starts from a new
 * PdfCosDictionaryContainer, and the internal property exposes or replaces the dictionary.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
	public class PdfDeviceNAttributes
	{
		private PdfCosDictionary cosDictionary;

		internal PdfDeviceNAttributes(PdfCosDictionary cosDictionary)
		{
			this.cosDictionary = cosDictionary;
		}

		public PdfDeviceNAttributes() : this(new PdfCosDictionaryContainer())
		{
		}

		internal PdfCosDictionary DisconnectSelection
		{
			get
			{
				return this.cosDictionary;
			}

			set
			{
				this.cosDictionary = value;
			}
		}
	}
}
