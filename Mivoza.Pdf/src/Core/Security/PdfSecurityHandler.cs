using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Core.Security
{
	/// <summary>
	/// Base class of the security handlers that encrypt and decrypt strings and streams.
	/// </summary>
	public abstract class PdfSecurityHandler
	{
		/// <summary>
		/// First element of the document's /ID array, used in the key computation.
		/// </summary>
		protected byte[] documentID;

		/// <summary>
		/// Gets or sets the document ID used in the key computation.
		/// </summary>
		internal byte[] DocumentID
		{
			get { return documentID; }
			set { documentID = value; }
		}

		/// <summary>
		/// Prepares the keys once passwords, permissions and document ID are set.
		/// </summary>
		internal virtual void EnableFunction()
		{
		}

		/// <summary>
		/// Encrypts data of the given object.
		/// </summary>
		internal abstract byte[] Encrypt(byte[] data, int objectNumber, int generationNumber);

		/// <summary>
		/// Decrypts data of the given object.
		/// </summary>
		internal abstract byte[] Decrypt(byte[] data, int objectNumber, int generationNumber);

		/// <summary>
		/// Encrypts stream data of the given object.
		/// </summary>
		internal abstract Stream Encrypt(Stream data, int objectNumber, int generationNumber);

		/// <summary>
		/// Decrypts stream data of the given object.
		/// </summary>
		internal abstract Stream Decrypt(Stream data, int objectNumber, int generationNumber);

		/// <summary>
		/// Builds the /Encrypt dictionary written to the file.
		/// </summary>
		internal abstract PdfCosDictionaryContainer CreateEncryptDictionary();

		private MemoryStream pendingData;
		private int pendingObjectNumber;
		private int pendingGenerationNumber;

		/// <summary>
		/// Starts stream data of the given object that is handed over in parts.
		/// </summary>
		internal void BeginStreamData(int objectNumber, int generationNumber)
		{
			pendingData = new MemoryStream();
			pendingObjectNumber = objectNumber;
			pendingGenerationNumber = generationNumber;
		}

		/// <summary>
		/// Takes the next part of the data started with BeginStreamData; it is written, encrypted,
		/// by EndStreamData.
		/// </summary>
		internal void AddStreamData(byte[] data, int offset, int count, Stream output)
		{
			pendingData.Write(data, offset, count);
		}

		/// <summary>
		/// Encrypts the data handed over since BeginStreamData and writes it to the output.
		/// </summary>
		internal void EndStreamData(Stream output)
		{
			byte[] encrypted = Encrypt(pendingData.ToArray(), pendingObjectNumber, pendingGenerationNumber);
			output.Write(encrypted, 0, encrypted.Length);
			pendingData = null;
		}
	}
}
