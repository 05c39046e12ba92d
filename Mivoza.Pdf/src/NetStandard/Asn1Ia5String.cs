using System;
using Mivoza.Pdf.DigitalSignatures.Asn1;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// ASN.1 IA5String (ASCII text, for example a URL in a certificate extension).
	/// </summary>
	internal class Asn1Ia5String : Asn1String
	{
		internal Asn1Ia5String(byte[] content)
		{
			this.content = content;
		}

		public override Asn1Tag Tag
		{
			get { return Asn1Tag.IA5String; }
		}
	}
}
