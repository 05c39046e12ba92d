/*
 * Holds the signature objects that a PDF signing run fills in and embeds. The plain signature, the
 * CMS signature and the PAdES signature share one set of fields. Before signing, AttachStub and
 * ViewAssistant each raise an event with a request and a URL, and any OCSP or CRL response the
 * handler returns is kept in ocspInformation or crlInformation. ConnectRegistry then sizes the
 * Contents entry from what has been kept. BatchBuildMenu produces the signature bytes over a
 * ByteRangeStream. The Document Security Store classes keep a list of items and the matching COS
 * array in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures.Asn1;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.DigitalSignatures
{
	/// <summary>
	/// Passed to OnCrlInformationNeeded once for each CRL URL found; the handler fetches the list
	/// itself and puts the bytes in CrlResponse, and a null response means nothing is stored.
	/// </summary>
	public class PdfCrlEventData
	{
		private string crlUrl;
		private byte[] crlResponse;


		internal 
		PdfCrlEventData(string crlUrl)

		{
			this.crlUrl = crlUrl;

		}

		public 
		string CrlUrl {
			get { return crlUrl; }
		}

		public 
		byte[] 
		CrlResponse {
			get { return crlResponse; }
			set { crlResponse = value; }
		}
	}


	public class PdfDigitalSignature : PdfBaseDigitalSignature
	{
		protected PdfDigitalSignatureDigestAlgorithm timeStampDigestAlgorithm;
		protected PdfDigitalSignatureDigestAlgorithm ocspDigestAlgorithm;
		protected PdfX509CertificateIncludeOption certificateIncludeOption;
		protected byte[] signaturePolicyIdentifier;
		protected List<byte[]> ocspInformation;
		protected List<byte[]> crlInformation;

		public 
		SignatureTimestampNeeded 
		OnSignatureTimestampNeeded;

		public 
		OcspInformationNeeded 
		OnOcspInformationNeeded;

		public 
		CrlInformationNeeded 
		OnCrlInformationNeeded;


		/// <summary>
		/// Wraps a signature dictionary read from a file; clearing IsModified keeps the act of
		/// loading from marking the dictionary as changed.
		/// </summary>
		internal 
		PdfDigitalSignature(PdfCosDictionary cosDictionary)

		{
			Signature = new PdfSignatureDictionary(cosDictionary);
			Signature.IsModified = false;
		}


		/// <summary>
		/// Builds a new detached PKCS#7 signature dictionary with a ByteRange of fixed-width blank
		/// text and a Contents hex string whose size comes from contentsLength, then sets the
		/// default algorithms and empty revocation lists.
		/// </summary>
		internal 
		PdfDigitalSignature()
			: base()

		{
			Signature = new PdfSignatureDictionary(this);

			Signature[PdfNames.ByteRange] = new PdfCosRawString("[                                ]");
			Signature[PdfNames.Type] = PdfNames.Sig;
			Signature[PdfNames.Filter] = new PdfCosName("/Adobe.PPKLite");
			Signature[PdfNames.SubFilter] = new PdfCosName("/adbe.pkcs7.detached");
			Signature[PdfNames.M] = new PdfCosString(PdfTokenConverter.FormatDate(DateTime.Now));

			string data = PdfTokenConverter.FormatHexString(new byte[contentsLength]);
			Signature[PdfNames.Contents] = new PdfCosRawString(data);


			//default values
			digestAlgorithm = PdfDigitalSignatureDigestAlgorithm.Sha256;
			timeStampDigestAlgorithm = PdfDigitalSignatureDigestAlgorithm.Sha256;
			ocspDigestAlgorithm = PdfDigitalSignatureDigestAlgorithm.Sha1;
			certificateIncludeOption = PdfX509CertificateIncludeOption.EndCertOnly;

			ocspInformation = new List<byte[]>();
			crlInformation = new List<byte[]>();

		}

		/// <summary>
		/// Gets or sets the timestamp digest algorithm.
		/// </summary>
		public 
		PdfDigitalSignatureDigestAlgorithm 
		TimestampDigestAlgorithm {
			get { return timeStampDigestAlgorithm; }
			set {
				if (value == PdfDigitalSignatureDigestAlgorithm.Unknown) {
					throw new ArgumentOutOfRangeException("TimestampDigestAlgorithm cannot be Unknown.");
				}
				timeStampDigestAlgorithm = value;
			}
		}

		/// <summary>
		/// Gets or sets the OCSP request digest algorithm.
		/// </summary>
		public 
		PdfDigitalSignatureDigestAlgorithm 
		OcspDigestAlgorithm {
			get { return ocspDigestAlgorithm; }
			set {
				if (value == PdfDigitalSignatureDigestAlgorithm.Unknown) {
					throw new ArgumentOutOfRangeException("OcspDigestAlgorithm cannot be Unknown.");
				}
				ocspDigestAlgorithm = value;
			}
		}

		/// <summary>
		/// Gets or sets a PdfX509CertificateIncludeOption enumeration. Default value is PdfX509CertificateIncludeOption.EndCertOnly.
		/// </summary>
		public 
		PdfX509CertificateIncludeOption 
		CertificateIncludeOption {
			get { return certificateIncludeOption; }
			set { certificateIncludeOption = value; }
		}

		/// <summary>
		/// Gets or sets a signature policy object identifier.
		/// </summary>
		public 
		byte[] 
		SignaturePolicyIdentifier {
			get { return signaturePolicyIdentifier; }
			set { signaturePolicyIdentifier = value; }
		}

		/// <summary>
		/// Gets a list of Ocsp stapling values.
		/// </summary>
		public 
		List<byte[]> 
		OcspInformation {
			get { return ocspInformation; }
		}

		/// <summary>
		/// Gets a list of Crl stapling values.
		/// </summary>
		public 
		List<byte[]> 
		CrlInformation {
			get { return crlInformation; }
		}
		
		
		/// <summary>
		/// Base version adds no extra ASN.1 values and returns a fresh empty list on each call.
		/// </summary>
		internal virtual 
		List<AsnEncodedData> 
		UpdateActivator() {
			return new List<AsnEncodedData>();
		}


		/// <summary>
		/// Estimates the Contents size. For example, with a timestamp handler set and OCSP
		/// responses of 1500 and 2000 bytes, the result is 8192 + 4096 + 1516 + 2016 = 15820.
		/// Responses added after this call are not counted.
		/// </summary>
		internal override 
		int 
		ConnectRegistry() {
			//This is rough estimation.
			contentsLength = 8192;
			if (OnSignatureTimestampNeeded != null) {
				contentsLength += 4096;
			}

			for (int i = 0; i < ocspInformation.Count; i++) {
				contentsLength += ocspInformation[i].Length + 16;
			}

			for (int i = 0; i < crlInformation.Count; i++) {
				contentsLength += crlInformation[i].Length + 16;
			}

			return contentsLength;
		}

		/// <summary>
		/// Picks the certificates to embed or check. EndCertOnly returns just the signer. The other
		/// two options build an X509Chain without revocation checks, which lists the end
		/// certificate first and the root last. With ExcludeRoot and includeRoot false, a chain of
		/// [leaf, intermediate, root] becomes [leaf, intermediate]. A lone certificate is kept.
		/// </summary>
		internal virtual 
		List<X509Certificate2> 
		DisposeSymbol(bool includeRoot) {
			List<X509Certificate2> certificates = new List<X509Certificate2>();

			switch (certificateIncludeOption) {
				case PdfX509CertificateIncludeOption.EndCertOnly:
					certificates.Add(certificate);
					break;

				case PdfX509CertificateIncludeOption.ExcludeRoot:
				case PdfX509CertificateIncludeOption.WholeChain: {
						X509Chain chain = new X509Chain();
						chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
						bool status = chain.Build(certificate);

						for (int i = 0; i < chain.ChainElements.Count; i++) {
							certificates.Add(chain.ChainElements[i].Certificate);
						}

						// The last element is dropped only when more than one certificate is
						// present, so a self-issued signer certificate stays in the list.
						if (includeRoot == false && certificateIncludeOption == PdfX509CertificateIncludeOption.ExcludeRoot) {
							if (certificates.Count > 1) {
								certificates.RemoveAt(certificates.Count - 1);
							}
						}
						break;
					}
			}

			return certificates;
		}

		/// <summary>
		/// Replaces Signature's Reference entry with a one-element array holding a DocMDP
		/// reference. P carries the allowedChanges value as a number, and DigestMethod is the
		/// algorithm name in upper case, so Sha256 gives /SHA256.
		/// </summary>
		internal 
		void 
		ListDevice(PdfDigitalSignatureAllowedChanges allowedChanges) {
			PdfCosDictionary parameter = new PdfCosDictionary();
			parameter[PdfNames.Type] = PdfNames.TransformParams;
			parameter[PdfNames.P] = new PdfCosNumber((int)allowedChanges);
			parameter[PdfNames.V] = new PdfCosName("/1.2");

			PdfCosDictionaryContainer reference = new PdfCosDictionaryContainer();
			reference[PdfNames.Type] = PdfNames.SigRef;
			reference[PdfNames.TransformMethod] = PdfNames.DocMDP;
			reference[PdfNames.TransformParams] = parameter;
			reference[PdfNames.DigestMethod] = new PdfCosName("/" + digestAlgorithm.ToString().ToUpper());

			//add all dictionaries to array.
			PdfCosArray referenceArray = new PdfCosArray();
			referenceArray.Add(reference);

			Signature[PdfNames.Reference] = referenceArray;
		}


		/// <summary>
		/// Does nothing unless an OCSP handler and a signer certificate are both present. Otherwise
		/// it raises one event for each subject/issuer pair in the full chain and stores every
		/// non-null response.
		/// </summary>
		internal 
		void 
		AttachStub() {
			if (OnOcspInformationNeeded == null || certificate == null) {
				return;
			}

			List<X509Certificate2> certificates = DisposeSymbol(true);

			// Lays the chain out in pairs: [leaf, intermediate, root] becomes [leaf, intermediate,
			// intermediate, root]. This gives two requests, and each one names a certificate
			// together with its issuer.
			List<X509Certificate2> certChain = new List<X509Certificate2>();
			for (int i = 0; i < certificates.Count - 1; i++) {
				certChain.Add(certificates[i]);
				certChain.Add(certificates[i + 1]);
			}

			// Only the signer certificate's extension supplies the URL, and that same URL goes
			// with every request in the loop below. If no URL is found, it stays the empty string.
			byte[] ocspUrl = null;
			for (int i = 0; i < certificate.Extensions.Count; i++) {
				X509Extension extension = certificate.Extensions[i];
				if (extension.Oid.Value == "1.3.6.1.5.5.7.1.1") {
					ocspUrl = extension.RawData;
					break;
				}
			}

			string stringOcspUrl = "";
			if (ocspUrl != null) {
				List<Asn1Object> list = DerParser.ParseObjects(ocspUrl);
				if (list.Count > 0) {
					Asn1Sequence sequence = list[0] as Asn1Sequence;
					if (sequence != null) {
						// Each inner sequence is searched for an object identifier with these
						// eight content bytes. Once one is seen, the next element tagged 0x86 is
						// taken as UTF-8 URL text. The first match ends both loops.
						for (int i = 0; i < sequence.Data.Count; i++) {
							bool method = false;
							Asn1Sequence innerSequence = sequence.Data[i] as Asn1Sequence;
							for (int j = 0; j < innerSequence.Data.Count; j++) {
								Asn1EncodedData method1 = innerSequence.Data[j] as Asn1EncodedData;
								if (method1 != null && method1.Tag == Asn1Tag.ObjectIdentifier) {
									byte[] data = method1.InsertGroup();
									if (data.Length == 8 &&
									    data[0] == 0x2B &&
									    data[1] == 0x06 &&
									    data[2] == 0x01 &&
									    data[3] == 0x05 &&
									    data[4] == 0x05 &&
									    data[5] == 0x07 &&
									    data[6] == 0x30 &&
									    data[7] == 0x01) {
										method = true;
									}
								}

								if ((Asn1Tag) 0x86 == method1.Tag && method) {
									byte[] url = method1.InsertGroup();
									stringOcspUrl = Encoding.UTF8.GetString(url);
									break;
								}
							}

							if (stringOcspUrl != "") {
								break;
							}
						}
					}
				}
			}

			for (int i = 0; i < certChain.Count; i += 2) {
				Asn1Sequence request = CreateOcspRequest(certChain[i], certChain[i + 1]);

				PdfOcspEventData eventData = new PdfOcspEventData(stringOcspUrl, request.ComputeDer());
				OnOcspInformationNeeded(eventData);
				if (eventData.OcspResponse != null) {
					ocspInformation.Add(eventData.OcspResponse);
				}
			}
		}

		/// <summary>
		/// Nests four sequences around a certificate identifier. The identifier holds the digest
		/// algorithm object identifier with null parameters, the issuer subject-name hash, the
		/// issuer public-key hash and the subject serial number, all hashed with
		/// ocspDigestAlgorithm.
		/// </summary>
		private 
		Asn1Sequence 
		CreateOcspRequest(X509Certificate2 subjectCertificate, X509Certificate2 issuerCertificate) {
			Asn1Sequence request = new Asn1Sequence();
			Asn1Sequence array = new Asn1Sequence();
			request.Data.Add(array);
			Asn1Sequence version = new Asn1Sequence();
			array.Data.Add(version);
			Asn1Sequence requestList = new Asn1Sequence();
			version.Data.Add(requestList);
			Asn1Sequence cert = new Asn1Sequence();
			requestList.Data.Add(cert);
			Asn1Sequence algorithm = new Asn1Sequence();
			algorithm.Data.Add(new Asn1ObjectIdentifier(CmsSignatureBuilder.GetDigestString(ocspDigestAlgorithm)));
			algorithm.Data.Add(new Asn1Null());
			cert.Data.Add(algorithm);

			// One hash object serves both digests, since ComputeHash returns an independent result
			// on each call. The using block disposes of it afterwards.
			using (HashAlgorithm method = CmsSignatureBuilder.CreateHashAlgorithm(ocspDigestAlgorithm)) {
				byte[] issuerNameHash = method.ComputeHash(issuerCertificate.SubjectName.RawData);
				cert.Data.Add(new Asn1OctetString(issuerNameHash));
				byte[] issuerKeyHash = method.ComputeHash(issuerCertificate.GetPublicKey());
				cert.Data.Add(new Asn1OctetString(issuerKeyHash));
			}
			cert.Data.Add(new Asn1Integer(subjectCertificate.SerialNumber));
			return request;
		}


		/// <summary>
		/// Does nothing unless a CRL handler and a signer certificate are both present. It passes
		/// false, so with ExcludeRoot the root certificate is not queried. Each certificate is
		/// searched on its own, and every URL it yields raises a separate event.
		/// </summary>
		internal 
		void 
		ViewAssistant() {
			if (OnCrlInformationNeeded == null || certificate == null) {
				return;
			}

			List<X509Certificate2> certificates = DisposeSymbol(false);

			for (int i = 0; i < certificates.Count; i++) {
				byte[] crlUrlRaw = null;
				for (int j = 0; j < certificates[i].Extensions.Count; j++) {
					X509Extension extension = certificates[i].Extensions[j];
					if (extension.Oid.Value == "2.5.29.31") {
						crlUrlRaw = extension.RawData;
						break;
					}
				}

				List<string> crlUrl = new List<string>();
				if (crlUrlRaw != null) {
					List<Asn1Object> list = DerParser.ParseObjects(crlUrlRaw);
					if (list.Count > 0) {
						Asn1Sequence sequence = list[0] as Asn1Sequence;
						if (sequence != null) {
							// Goes through each entry whose first element is a context-specific
							// sequence, then into its nested context-specific sequences. Elements
							// whose raw encoding starts with 0x86 have their contents read as
							// UTF-8 URLs, so one certificate can yield several.
							for (int i2 = 0; i2 < sequence.Data.Count; i2++) {
								Asn1Sequence sequence1 = sequence.Data[i2] as Asn1Sequence;
								if (sequence1 != null && sequence1.Data.Count > 0) {
									Asn1ContextSpecificSequence innerSequence = sequence1.Data[0] as Asn1ContextSpecificSequence;
									for (int j = 0; innerSequence != null && j < innerSequence.Data.Count; j++) {
										Asn1ContextSpecificSequence innerSequence2 = innerSequence.Data[j] as Asn1ContextSpecificSequence;
										if (innerSequence2 != null) {
											for (int k = 0; k < innerSequence2.Data.Count; k++) {
												Asn1EncodedData innerSequence3 = innerSequence2.Data[k] as Asn1EncodedData;
												if (innerSequence3 != null) {
													if (innerSequence3.Value.Length > 0) {
														if (innerSequence3.Value[0] == 0x86) {
															byte[] url = innerSequence3.InsertGroup();
															crlUrl.Add(Encoding.UTF8.GetString(url));
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}

				// Events go out in the order the URLs were found, and a handler that leaves
				// CrlResponse null adds nothing.
				for (int j = 0; j < crlUrl.Count; j++) {
					PdfCrlEventData eventData = new PdfCrlEventData(crlUrl[j]);
					OnCrlInformationNeeded(eventData);
					if (eventData.CrlResponse != null) {
						crlInformation.Add(eventData.CrlResponse);
					}
				}
			}
		}
	}

	/// <summary>
	/// Lets the caller supply the certificates that follow the signer instead of building a chain,
	/// and builds its signature as CMS signed data.
	/// </summary>
	public class PdfCmsDigitalSignature : PdfDigitalSignature
	{
		public ComputeSignature OnComputeSignature;

		private X509Certificate2[] certificateChain;

		public PdfCmsDigitalSignature() : base()
		{
		}

		/// <summary>
		/// Gets or sets a certificate chain.
		/// </summary>
		public 
		X509Certificate2[] 
		CertificateChain {
			get { return certificateChain; }
			// The array is stored first, and then any null element raises ArgumentNullException.
			// An empty array is stored as null, so DisposeSymbol falls back to building the chain.
			set {
				certificateChain = value;

				if (certificateChain != null) {
					for (int i = 0; i < certificateChain.Length; i++) {
						if (certificateChain[i] == null) {
							throw new ArgumentNullException("CertificateChain cannot contain null elements.");
						}
					}
				}

				if (certificateChain != null && certificateChain.Length == 0) {
					certificateChain = null;
				}
			}
		}

		/// <summary>
		/// With a supplied chain, the result is the signer followed by the supplied certificates in
		/// their given order, and includeRoot has no effect. Without one, the base chain logic
		/// decides.
		/// </summary>
		internal override 
		List<X509Certificate2> 
		DisposeSymbol(bool includeRoot) {
			List<X509Certificate2> certificates = new List<X509Certificate2>();

			if (certificateChain == null) {
				return base.DisposeSymbol(includeRoot);
			}

			certificates.Add(certificate);

			for (int i = 0; i < certificateChain.Length; i ++) {
				certificates.Add(certificateChain[i]);
			}

			return certificates;
		}


		/// <summary>
		/// A new CmsSignatureBuilder reads the signed byte ranges through resolver, computes from
		/// this object's settings, and returns the encoded CMS blob.
		/// </summary>
		internal override 
		byte[] 
		BatchBuildMenu(ByteRangeStream resolver) {
			CmsSignatureBuilder cmsSignedData = new CmsSignatureBuilder(resolver);
			cmsSignedData.ComputeCmsSignature(this);
			return cmsSignedData.GetSignedCmsBlobData();
		}
	}

	/// <summary>
	/// Wraps a DSS dictionary. Each collection property keeps its COS array under the matching key,
	/// so changes to a collection reach the dictionary.
	/// </summary>
	public class PdfDocumentSecurityStore
	{
		
		PdfCosDictionary dictionary;
		PdfDocumentSecurityStoreItemCollection certificateItems;
		PdfDocumentSecurityStoreItemCollection ocspItems;
		PdfDocumentSecurityStoreItemCollection crlItems;


		/// <summary>
		/// Starts with only the Type entry, and all three collections are null until they are set.
		/// </summary>
		public 
		PdfDocumentSecurityStore()
			: base()

		{
			dictionary = new PdfCosDictionaryContainer();
			dictionary[PdfNames.Type] = PdfNames.DSS;
		}


		/// <summary>
		/// Wraps whichever of the Certs, OCSPs and CRLs arrays are present. A missing or non-array
		/// entry leaves that collection null.
		/// </summary>
		public 
		PdfDocumentSecurityStore(PdfCosDictionary cosDocumentSecurityStore)
		{
			dictionary = cosDocumentSecurityStore;

			PdfCosArray certs = cosDocumentSecurityStore[PdfNames.Certs] as PdfCosArray;
			if (certs != null) {
				certificateItems = new PdfDocumentSecurityStoreItemCollection(certs);
			}

			PdfCosArray ocsps = cosDocumentSecurityStore[PdfNames.OCSPs] as PdfCosArray;
			if (ocsps != null) {
				ocspItems = new PdfDocumentSecurityStoreItemCollection(ocsps);
			}

			PdfCosArray crls = cosDocumentSecurityStore[PdfNames.CRLs] as PdfCosArray;
			if (crls != null) {
				crlItems = new PdfDocumentSecurityStoreItemCollection(crls);
			}
		}


		internal 
		PdfCosDictionary 
		UpdateActivator {
			get { return dictionary; }
		}

		/// <summary>
		/// Gets or sets a collection of certificates used to representing a certificate chain for signatures.
		/// </summary>
		public 
		PdfDocumentSecurityStoreItemCollection 
		Certificates {
			get { return certificateItems; }
			// Setting null also sets the Certs entry to null. Otherwise the entry refers to the
			// collection's own array, so later edits to the collection show up in the dictionary.
			set {
				certificateItems = value;

				if (certificateItems == null) {
					dictionary[PdfNames.Certs] = null;
				}
				else {
					dictionary[PdfNames.Certs] = certificateItems.DisconnectSelection;
				}
			}
		}

		/// <summary>
		/// Gets or sets a collection of Online Certificate Status Protocol response data relating to certificates used in signing.
		/// </summary>
		public 
		PdfDocumentSecurityStoreItemCollection 
		OCSPs {
			get { return ocspItems; }
			set {
				ocspItems = value;

				if (ocspItems == null) {
					dictionary[PdfNames.OCSPs] = null;
				}
				else {
					dictionary[PdfNames.OCSPs] = ocspItems.DisconnectSelection;
				}
			}
		}

		/// <summary>
		/// Gets or sets a collection of Certificate Revocation Lists associated with certificates used in signing.
		/// </summary>
		public 
		PdfDocumentSecurityStoreItemCollection 
		CertificateRevocationLists {
			get { return crlItems; }
			set {
				crlItems = value;

				if (crlItems == null) {
					dictionary[PdfNames.CRLs] = null;
				}
				else {
					dictionary[PdfNames.CRLs] = crlItems.DisconnectSelection;
				}
			}
		}
	}

	public class PdfDocumentSecurityStoreItem
	{
		PdfCosStream cosStream;

		/// <summary>
		/// Creates a Document Security Store item from the given data.
		/// </summary>
		public 
		PdfDocumentSecurityStoreItem(byte[] data) {
			if (data == null) {
				throw new ArgumentNullException("data");
			}

			cosStream = new PdfCosStream();
			cosStream.InternalStream = new PdfBlockStream();
			cosStream.InternalStream.Write(data, 0, data.Length);
			cosStream.InternalStream = PdfStreamFilters.Compress(cosStream.InternalStream);
			cosStream[PdfNames.Filter] = PdfNames.FlateDecode;
		}


		internal 
		PdfDocumentSecurityStoreItem(PdfCosStream cosStream) {
			this.cosStream = cosStream;
		}


		internal
		PdfCosStream
		DisconnectSelection {
			get { return cosStream; }
		}

		/// <summary>
		/// Gets the decoded data of the item.
		/// </summary>
		public 
		Stream 
		Data {
			// Returns the stream after its filters are decoded, not the compressed form.
			get { return cosStream.DecodedStream; }
		}
	}

	/// <summary>
	/// Keeps each list change in step with cosArray at the same index, so the list and the PDF
	/// array stay aligned.
	/// </summary>
	public class PdfDocumentSecurityStoreItemCollection : Collection<PdfDocumentSecurityStoreItem>
	{
		
		PdfCosArray cosArray;


		public 
		PdfDocumentSecurityStoreItemCollection() 
			: base()

		{
			cosArray = new PdfCosArray();
		}


		/// <summary>
		/// Calls base.InsertItem directly, so items read from the array are not inserted into it a
		/// second time.
		/// </summary>
		internal 
		PdfDocumentSecurityStoreItemCollection(PdfCosArray cosArray) 
			: base()
		{
			this.cosArray = cosArray;

			for (int i = 0; i < cosArray.Length; i ++) {
				base.InsertItem(i, new PdfDocumentSecurityStoreItem(cosArray[i] as PdfCosStream));
			}
		}
		

		internal
		PdfCosArray
		DisconnectSelection {
			get { return cosArray; }
		}

		protected override 
		void 
		InsertItem(int index, PdfDocumentSecurityStoreItem newItem) {
			// An item that is already present is skipped, and neither the list nor the array
			// changes. Equality is the default comparison, because the item type does not override
			// Equals.
			if (IndexOf(newItem) == -1) {
				base.InsertItem(index, newItem);
				cosArray.Insert(index, newItem.DisconnectSelection);
			}
		}

		protected override 
		void 
		SetItem(int index, PdfDocumentSecurityStoreItem newItem) {
			base.SetItem(index, newItem);
			cosArray[index] = newItem.DisconnectSelection;
		}

		protected override 
		void 
		RemoveItem(int index) {
			base.RemoveItem(index);
			cosArray.RemoveAt(index);
		}

		protected override 
		void 
		ClearItems() {
			base.ClearItems();
			cosArray.Clear();
		}
	}

	/// <summary>
	/// Builds a document timestamp: the type is DocTimeStamp, the subfilter is RFC 3161, and there
	/// is no M entry. The Contents size is fixed, whatever revocation data is held.
	/// </summary>
	public class PdfDocumentTimeStamp : PdfDigitalSignature
	{
		
		public PdfDocumentTimeStamp()
			: base()

		{
			Signature[PdfNames.Type] = PdfNames.DocTimeStamp;
			Signature[PdfNames.SubFilter] = new PdfCosName("/ETSI.RFC3161");

			//no signing date
			Signature[PdfNames.M] = null;
		}

		internal override 
		int 
		ConnectRegistry() {
			//This is rough estimation.
			ContentsLength = 4224;
			return ContentsLength;
		}

		/// <summary>
		/// The timestamp handler is asked for a token over the byte ranges, using
		/// timeStampDigestAlgorithm, and that token is returned as the Contents bytes.
		/// </summary>
		internal override
			byte[]
			BatchBuildMenu(ByteRangeStream resolver) {
			CmsSignatureBuilder timestamp = new CmsSignatureBuilder(resolver);
			return timestamp.HandleSignatureTimestampNeeded(timeStampDigestAlgorithm, OnSignatureTimestampNeeded);

		}
	}

	/// <summary>
	/// Passed to OnOcspInformationNeeded with the URL and the DER-encoded request; the handler sets
	/// OcspResponse, and only a non-null value is stored.
	/// </summary>
	public class PdfOcspEventData
	{
		private string ocspUrl;
		private byte[] ocspRequest;
		private byte[] ocspResponse;

		internal
		PdfOcspEventData(string ocspUrl, byte[] ocspRequest)

		{
			this.ocspUrl = ocspUrl;
			this.ocspRequest = ocspRequest;
		}

		public
		string OcspUrl
		{
			get { return ocspUrl; }
		}

		public
		byte[] OcspRequest
		{
			get { return ocspRequest; }
		}

		public
		byte[] OcspResponse
		{
			get { return ocspResponse; }
			set { ocspResponse = value; }
		}

	}

	/// <summary>
	/// The same as the CMS signature, except that the subfilter marks it as a CAdES detached
	/// signature.
	/// </summary>
	public class PdfPadesDigitalSignature : PdfCmsDigitalSignature
	{
		
		public PdfPadesDigitalSignature() : base()
		{
			//override adbe.pkcs7.detached
			Signature[PdfNames.SubFilter] = new PdfCosName("/ETSI.CAdES.detached");
		}
	}
}

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Holds dotted object identifier strings, each named by its trailing comment. The extension
	/// lookups above compare against literals that match parentGenerator and generatorLength.
	/// </summary>
	internal class PartitionLoader{
		internal const string variableToken = "1.2.840.113549.1.7.1"; //Data
		internal const string rootSession = "1.2.840.113549.1.7.2"; //SignedData
		internal const string userDataLength = "1.2.840.113549.1.7.3"; //EnvelopedData
		internal const string propStoreMap = "1.3.14.3.2.26"; //SHA1
		internal const string generatorAvailable = "2.16.840.1.101.3.4.2.1"; //SHA256
		internal const string captionHandle = "2.16.840.1.101.3.4.2.2"; //SHA384
		internal const string urlHandle = "2.16.840.1.101.3.4.2.3"; //SHA512
		internal const string propStoreInstance = "1.3.36.3.2.1"; //RIPEMD160
		internal const string activeHandler = "2.16.840.1.101.3.4.1.2"; //AES
		internal const string parentQuery = "1.2.840.113549.1.9.3"; //ContentType
		internal const string dataAvailable = "1.2.840.113549.1.9.4"; //MessageDigest
		internal const string nextContainer = "1.2.840.113549.1.9.16.2.47"; //Signing Certificate v2
		internal const string categoryHandle = "1.2.840.113549.1.9.16.2.14"; //Timestamp Token
		internal const string idCount = "1.2.840.113549.1.9.16.2.15"; //Signature Policy Identifier
		internal const string parentGenerator = "1.3.6.1.5.5.7.1.1"; //Authority Information Access (OCSP)
		internal const string generatorLength = "2.5.29.31"; //CRL distribution points
		internal const string filterList = "1.2.840.113583.1.1.8"; //Revocation information archival

	}
}
