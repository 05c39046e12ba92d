using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Represents an information about PDF digital signature.
	/// </summary>
	/// <remarks>
	/// Derive from this class to implement a custom PDF digital signature.
	/// </remarks>
	public abstract class PdfBaseDigitalSignature
	{
		/// <summary>
		/// Every signer property reads and writes this dictionary directly, so it must be assigned
		/// before they are used.
		/// </summary>
		private PdfSignatureDictionary _signature;

		/// <summary>
		/// Certificate 
		/// </summary>
		protected X509Certificate2 certificate;

		/// <summary>
		/// Message Digest Algorithms
		/// </summary>
		protected PdfDigitalSignatureDigestAlgorithm digestAlgorithm;

		/// <summary>
		/// Reserved PKCS7 data size
		/// </summary>
		protected int contentsLength = 4;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfBaseDigitalSignature"/> class.
		/// </summary>
		protected PdfBaseDigitalSignature()
		{
		}


		internal PdfSignatureDictionary Signature
		{
			get
			{
				return _signature;
			}
			set
			{
				_signature = value;
			}
		}

		/// <summary>
		/// Gets signature dictionary.
		/// </summary>
		/// <value>
		/// The signature dictionary.
		/// </value>
		public PdfCosDictionary SignatureDictionary
		{
			get
			{
				return _signature;
			}
		}

		/// <summary>
		/// Gets or sets the signing location.
		/// </summary>
		/// <value>
		/// The location.
		/// </value>
		public String Location
		{
			get
			{
				// A missing entry reads as an empty string.
				return _signature.GetKeyValueAsString(PdfNames.Location, "");
			}
			set
			{
				// Assigning null stores null under the key instead of an empty string.
				_signature[PdfNames.Location] = value == null ? null : new PdfCosString(value);
			}
		}

		/// <summary>
		/// Gets or sets the reason for signing.
		/// </summary>
		/// <value>
		/// The reason.
		/// </value>
		public String Reason
		{
			get
			{
				return _signature.GetKeyValueAsString(PdfNames.Reason, "");
			}
			set
			{
				_signature[PdfNames.Reason] = value == null ? null : new PdfCosString(value);
			}
		}

		/// <summary>
		/// Gets or sets the name of person or authority signing the document.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public String Name
		{
			get
			{
				return _signature.GetKeyValueAsString(PdfNames.Name, "");
			}
			set
			{
				_signature[PdfNames.Name] = value == null ? null : new PdfCosString(value);
			}
		}

		/// <summary>
		/// Gets or sets contact information to verify the person or authority named in the Name entry.
		/// </summary>
		/// <value>
		/// The contact information.
		/// </value>
		public String ContactInfo
		{
			get
			{
				return _signature.GetKeyValueAsString(PdfNames.ContactInfo, "");
			}
			set
			{
				_signature[PdfNames.ContactInfo] = value == null ? null : new PdfCosString(value);
			}
		}

		/// <summary>
		/// Gets or sets signature date. 
		/// </summary>
		/// <value>
		/// The signature date.
		/// </value>
		public DateTime SignatureDate
		{
			get
			{
				// Get date of signing.
				var s = _signature.GetKeyValueAsString(PdfNames.M, null);

				if (s != null)
				{
					return PdfTokenConverter.ParseDate(s);
				}

				return DateTime.MinValue;
			}
			set
			{
				// Initialize date of signing.
				var s = PdfTokenConverter.FormatDate(value == DateTime.MinValue ? DateTime.Now : value);
				_signature[PdfNames.M] = new PdfCosString(s);
			}
		}

		/// <summary>
		/// Gets or sets certificate.
		/// </summary>
		/// <value>
		/// The certificate.
		/// </value>
		public virtual X509Certificate2 Certificate
		{
			get
			{
				return certificate;
			}
			set
			{
				certificate = value;

				if (certificate != null)
				{
					// Setting a certificate overwrites Name with the certificate's email name, so
					// set Name afterwards to override it.
					Name = certificate.GetNameInfo(X509NameType.EmailName, false);
				}
			}
		}

		/// <summary>
		/// Gets or sets the signature message digest algorithm.
		/// </summary>
		/// <value>
		/// The signature digest algorithm.
		/// </value>
		public virtual PdfDigitalSignatureDigestAlgorithm SignatureDigestAlgorithm
		{
			get
			{
				return digestAlgorithm;
			}
			set
			{
				// Unknown is rejected here. The field itself starts at the enum default until
				// assigned.
				if (value == PdfDigitalSignatureDigestAlgorithm.Unknown)
				{
					throw new ArgumentOutOfRangeException("SignatureDigestAlgorithm cannot be Unknown.");
				}

				digestAlgorithm = value;
			}
		}

		/// <summary>
		/// Gets or sets predicted length of PKCS7 encoded message that documenting sender sent to recipient.
		/// </summary>
		/// <remarks>
		/// Set length that is equal to real length of PDF PKCS7 encoded message for the reason that signing can be done faster and also more hash bytes will be signed.
		/// If use length that is few bytes less than real length signing still will be done ok but signature validation may status that PDF file is invalid.
		/// If use length that is bigger than real length for more than 4 bytes invalid length exception will be thrown (if digital signature use attributes)
		/// and that means signing process will take longer and also entire PDF file will be hashed to calculate root hash. If you use signing method without attributes 
		/// then only hash bytes will be signed like for the case if you guessed right. This is not the right way.
		/// </remarks>    
		internal int ContentsLength
		{
			get
			{
				return contentsLength;
			}
			set
			{
				contentsLength = value;
			}
		}

		/// <summary>
		/// Gets the memory stream position.
		/// </summary>
		/// <value>
		/// The memory stream position.
		/// </value>
		internal long NavigateMemory
		{
			get
			{
				return _signature.MemoryStreamPosition;
			}
		}

		/// <summary>
		/// Gets the memory stream byte range.
		/// </summary>
		/// <value>
		/// The memory stream byte range.
		/// </value>
		internal long InsertGroup
		{
			get
			{
				return _signature.MemoryStreamByteRange;
			}
		}

		/// <summary>
		/// Gets the content stream byte range.
		/// </summary>
		/// <value>
		/// The content stream byte range.
		/// </value>
		internal long AllocateCommand
		{
			get
			{
				return _signature.ContentStreamByteRange;
			}
		}


		internal virtual byte[] BatchBuildMenu(ByteRangeStream fileStream)
		{
			// Returns null here; derived signatures produce the signature bytes.
			return null;
		}

		internal virtual int ConnectRegistry()
		{
			// Default reserved size for the encoded signature. Derived classes adjust it to what
			// they actually produce.
			return 4096;
		}
	}
}
