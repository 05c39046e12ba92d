using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Core.Security
{
	/// <summary>
	/// Standard security handler with RC4 encryption (40 to 128 bit keys, revisions 2 and 3).
	/// </summary>
	public class PdfRc4SecurityHandler : PdfStandardSecurityHandler
	{
		/// <summary>
		/// Creates a 128-bit RC4 security handler.
		/// </summary>
		public PdfRc4SecurityHandler()
		{
		}

		internal override void EnableFunction()
		{
			// Revision 0 means no revision was set or loaded. 40-bit keys then get revision 2 and
			// longer keys revision 3, and this must happen before the base class derives the keys.
			if (Revision == 0)
			{
				Revision = KeySize == 40 ? 2 : 3;
			}
			base.EnableFunction();
		}

		internal override byte[] Encrypt(byte[] data, int objectNumber, int generationNumber)
		{
			return Transform(data, objectNumber, generationNumber);
		}

		internal override byte[] Decrypt(byte[] data, int objectNumber, int generationNumber)
		{
			return Transform(data, objectNumber, generationNumber);
		}

		internal override Stream Encrypt(Stream data, int objectNumber, int generationNumber)
		{
			return TransformStream(data, objectNumber, generationNumber);
		}

		internal override Stream Decrypt(Stream data, int objectNumber, int generationNumber)
		{
			return TransformStream(data, objectNumber, generationNumber);
		}

		internal override PdfCosDictionaryContainer CreateEncryptDictionary()
		{
			PdfCosDictionaryContainer encrypt = base.CreateEncryptDictionary();
			// V is 1 only for 40-bit keys. Longer RC4 keys are written as V 2, so readers take the
			// key size from /Length.
			encrypt[PdfNames.V] = new PdfCosNumber(KeySize == 40 ? 1 : 2);
			encrypt[PdfNames.R] = new PdfCosNumber(Revision);
			return encrypt;
		}

		/// <summary>
		/// RC4 with the object key; encryption and decryption are the same operation.
		/// </summary>
		private byte[] Transform(byte[] data, int objectNumber, int generationNumber)
		{
			// SetupRC4 overwrites the handler's single RC4 state, so one handler must not
			// transform two objects at the same time.
			byte[] key = GetObjectEncryptionKey(objectNumber, generationNumber, null);
			byte[] result = new byte[data.Length];
			SetupRC4(key, 0, key.Length);
			EncryptRC4(data, 0, data.Length, result);
			return result;
		}

		private Stream TransformStream(Stream data, int objectNumber, int generationNumber)
		{
			// The whole stream is read into memory and transformed in one pass. The result is
			// rewound to position 0 so callers read it from the start.
			PdfBlockStream input = data as PdfBlockStream ?? new PdfBlockStream(data);
			PdfBlockStream output = new PdfBlockStream();
			byte[] result = Transform(input.ToArray(), objectNumber, generationNumber);
			output.Write(result, 0, result.Length);
			output.Position = 0;
			return output;
		}
	}
}
