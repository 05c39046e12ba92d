using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Pass-through security handler of unencrypted files: data is returned unchanged.
	/// </summary>
	internal class PdfNullSecurityHandler : PdfSecurityHandler
	{
		/// <summary>
		/// The same array instance comes back, not a copy.
		/// </summary>
		internal override byte[] Encrypt(byte[] data, int objectNumber, int generationNumber)
		{
			return data;
		}

		internal override byte[] Decrypt(byte[] data, int objectNumber, int generationNumber)
		{
			return data;
		}

		/// <summary>
		/// The same stream comes back; it stays with the caller.
		/// </summary>
		internal override Stream Encrypt(Stream data, int objectNumber, int generationNumber)
		{
			return data;
		}

		internal override Stream Decrypt(Stream data, int objectNumber, int generationNumber)
		{
			return data;
		}

		internal override PdfCosDictionaryContainer CreateEncryptDictionary()
		{
			return null;
		}
	}
}
