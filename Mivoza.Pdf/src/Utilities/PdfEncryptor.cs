using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Mivoza.Pdf.Utilities
{
	/// <summary>
	/// Provides API for encrypts and decrypts pdf documents
	/// </summary>
	public class PdfEncryptor
	{
#region Constructors

#region PdfEncryptor()
		/// <summary>
		/// Internal constructor. All members are static.
		/// </summary>
		internal PdfEncryptor() { }
#endregion
#endregion

#region Methods

#region EncryptFile
		/// <summary>
		/// Encrypts pdf document with specified input file name, output file name and security handler.
		/// </summary>
		/// <param name="inputFileName">Name of file which will be encrypted.</param>
		/// <param name="outputFileName">Name of file to which the document will be encrypted.</param>
		/// <param name="securityHandler">Instance of security handler which will be used to encrypt document.</param>
		/// <param name="enableObjectCompression">Indicates if production of Object Streams (ISO 32000 specification) is enabled.</param>
		public static void EncryptFile(string inputFileName, string outputFileName, PdfSecurityHandler securityHandler, Boolean enableObjectCompression = false)
		{
			EncryptFile(inputFileName, null, outputFileName, securityHandler, enableObjectCompression);
		}

		/// <summary>
		/// Encrypts pdf document with specified input file name, input password, output file name and security handler.
		/// </summary>
		/// <param name="inputFileName">Name of file which will be encrypted.</param>
		/// <param name="inputPassword">User or Owner password of input document.</param>
		/// <param name="outputFileName">Name of file to which the document will be encrypted.</param>
		/// <param name="securityHandler">Instance of security handler which will be used to encrypt document.</param>
		/// <param name="enableObjectCompression">Indicates if production of Object Streams (ISO 32000 specification) is enabled.</param>
		public static void EncryptFile(string inputFileName, string inputPassword, string outputFileName, PdfSecurityHandler securityHandler, Boolean enableObjectCompression = false)
		{
			using (FileStream input = File.OpenRead(inputFileName))
			using (FileStream output = File.Create(outputFileName))
			{
				EncryptFile(input, inputPassword, output, securityHandler, enableObjectCompression);
				// Flushes before the streams are disposed, so all output reaches the file.
				output.Flush();
			}
		}

		/// <summary>
		/// Encrypts pdf document with specified input stream, output stream and security handler.
		/// </summary>
		/// <param name="input">Source of document which will be encrypted.</param>
		/// <param name="output">Destination for the encrypted document.</param>
		/// <param name="securityHandler">Instance of security handler which will be used to encrypt document.</param>
		/// <param name="enableObjectCompression">Indicates if production of Object Streams (ISO 32000 specification) is enabled.</param>
		public static void EncryptFile(Stream input, Stream output, PdfSecurityHandler securityHandler, Boolean enableObjectCompression = false)
		{
			EncryptFile(input, null, output, securityHandler, enableObjectCompression);
		}

		/// <summary>
		/// Encrypts pdf document with specified input stream, input password, output stream and security handler.
		/// </summary>
		/// <param name="input">Source of document which will be encrypted.</param>
		/// <param name="inputPassword">User or Owner password of input document.</param>
		/// <param name="output">Destination for the encrypted document.</param>
		/// <param name="securityHandler">Instance of security handler which will be used to encrypt document.</param>
		/// <param name="enableObjectCompression">Indicates if production of Object Streams (ISO 32000 specification) is enabled.</param>
		public static void EncryptFile(Stream input, string inputPassword, Stream output, PdfSecurityHandler securityHandler, Boolean enableObjectCompression = false)
		{
			// Opening the file with the input password gives decrypted access to its objects,
			// which are then rewritten.
			PdfFile file = new PdfFile(input, inputPassword, null);

			PdfCosDictionary root = file.Catalog[PdfNames.Pages] as PdfCosDictionary;

			// A fresh random 16-byte file identifier is made for every run. Two encryptions of the
			// same input therefore produce different IDs and keys.
			byte[] fileId = new byte[16];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(fileId);
			}

			// The handler must receive the file ID before it is initialised, because key
			// derivation uses that ID. With a null handler the output is written unencrypted.
			if (securityHandler != null)
			{
				securityHandler.DocumentID = fileId;
				securityHandler.EnableFunction();
			}

			file.Save(output, fileId, securityHandler, enableObjectCompression);
		}
#endregion

#region DecryptFile
		/// <summary>
		///  Decrypts encrypted pdf document with specified input file name, input password and output file name.
		/// </summary>
		/// <param name="inputFileName">Name of file which will be decrypted.</param>
		/// <param name="inputPassword">User or Owner password of input document.</param>
		/// <param name="outputFileName">Name of file to which the document will be decrypted.</param>
		/// <param name="enableObjectCompression">Indicates if production of Object Streams (ISO 32000 specification) is enabled.</param>
		public static void DecryptFile(string inputFileName, string inputPassword, string outputFileName, Boolean enableObjectCompression = false)
		{
			using (FileStream input = File.OpenRead(inputFileName))
			using (FileStream output = File.Create(outputFileName))
			{
				DecryptFile(input, inputPassword, output, enableObjectCompression);
				output.Flush();
			}
		}

		/// <summary>
		///  Decrypts encrypted pdf document with specified input stream and input password.
		/// </summary>
		/// <param name="input">Source of document which will be decrypted.</param>
		/// <param name="inputPassword">User or Owner password of input document.</param>
		/// <param name="output">Destination for the decrypted document.</param>
		/// <param name="enableObjectCompression">Indicates if production of Object Streams (ISO 32000 specification) is enabled.</param>
		public static void DecryptFile(Stream input, string inputPassword, Stream output, Boolean enableObjectCompression = false)
		{
			// Decryption is encryption with no security handler. The input password is still
			// required to read an encrypted source.
			EncryptFile(input, inputPassword, output, null, enableObjectCompression);
		}
#endregion
#endregion
	}
}
