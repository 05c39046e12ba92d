using System.Security.Cryptography.X509Certificates;
#if !WINRUNTIME
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
#endif
using Mivoza.Pdf.DigitalSignatures.Asn1;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Represents the event data for the compute signature callback.
	/// </summary>
	public class PdfComputeSignatureEventData
	{
		private byte[] contentHash;
		private byte[] messageToSign;
		private byte[] signature;

		internal PdfComputeSignatureEventData(byte[] contentHash, byte[] messageToSign)
		{
			this.contentHash = contentHash;
			this.messageToSign = messageToSign;
		}

		/// <summary>
		/// Gets content hash. Represents the hash of the signed file content.
		/// Use the signature digest algorithm of the digital signature to identify the hash algorithm.
		/// </summary>
		public byte[] ContentHash
		{
			get
			{
				return this.contentHash;
			}
		}

		/// <summary>
		/// Gets content of the digital signature to hash and encrypt using signer private key.
		/// </summary>
		public byte[] MessageToSign
		{
			get
			{
				return this.messageToSign;
			}
		}

		/// <summary>
		/// Gets or sets the signature value.
		/// </summary>
		public byte[] Signature
		{
			get
			{
				return this.signature;
			}
			set
			{
				this.signature = value;
			}
		}
	}
}
