/*
 * Builds a detached CMS signature, together with RFC 3161 timestamp requests, for the byte ranges
 * of a PDF that a ByteRangeStream exposes. ComputeCmsSignature must run first: it stores the
 * certificate, digest choice and revocation data in fields, hashes the stream, and signs the DER
 * of the signed attributes, either with the certificate's private key or through the
 * OnComputeSignature callback. GetSignedCmsBlobData then rebuilds the signed attributes from those
 * same fields and wraps them with the certificates and the signature.
 * HandleSignatureTimestampNeeded is a separate path that hashes the stream and asks a callback for
 * a timestamp token.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.DigitalSignatures.Asn1;

namespace Mivoza.Pdf.NetStandard
{
	internal class CmsSignatureBuilder
	{
		/// <summary>
		/// Source of the signed content; GetContenthash reads it until Read returns 0.
		/// </summary>
		private ByteRangeStream dataStream;
		private X509Certificate2 certificate;
		private List<X509Certificate2> extraCerts;
		private PdfDigitalSignatureDigestAlgorithm signatureDigestAlgorithm;
		/// <summary>
		/// Digest of the stream content, placed in the message digest attribute and handed to the
		/// signing callback.
		/// </summary>
		private byte[] contenthash;
		private byte[] signature;
		private byte[] signaturePolicyIdentifier;
		private List<byte[]> ocspInformation;
		private List<byte[]> crlInformation;
		/// <summary>
		/// Either the timestamp over the signature value or the one from
		/// HandleSignatureTimestampNeeded; when set, GetSignerInfoSequence adds it as an unsigned
		/// attribute.
		/// </summary>
		private byte[] signatureTimestampToken;

		internal CmsSignatureBuilder(ByteRangeStream dataStream)
		{
			this.dataStream = dataStream;
		}

		internal void ComputeCmsSignature(PdfCmsDigitalSignature digitalSignature)
		{
			this.certificate = digitalSignature.Certificate;
			// The list returned here is what GetSignedCmsBlobData writes into the certificates
			// field, so it must not be null by the time that method runs.
			this.extraCerts = digitalSignature.DisposeSymbol(false);
			this.signatureDigestAlgorithm = digitalSignature.SignatureDigestAlgorithm;
			this.signaturePolicyIdentifier = digitalSignature.SignaturePolicyIdentifier;
			this.ocspInformation = digitalSignature.OcspInformation;
			this.crlInformation = digitalSignature.CrlInformation;
			this.contenthash = this.GetContenthash(this.dataStream, this.signatureDigestAlgorithm);
			// The signed attributes come back under a context-specific [0] tag, which is how the
			// SignerInfo embeds them. The bytes actually signed are the same items encoded as a
			// SET, so the loop below copies the items into a new Asn1Set and leaves the container
			// behind.
			Asn1ContextSpecificSequence signedInfo = this.GetSignedInfo(this.contenthash, this.crlInformation, this.ocspInformation, this.signaturePolicyIdentifier);

			Asn1Set signedInfoData = new Asn1Set();

			for (int signedInfoIndex = 0; signedInfoIndex < signedInfo.Data.Count; signedInfoIndex++)
			{
				signedInfoData.Data.Add(signedInfo.Data[signedInfoIndex]);
			}

			byte[] messageToSign = signedInfoData.ComputeDer();

			if (digitalSignature.OnComputeSignature == null)
			{
				// Local signing path: the DER of the attributes is hashed with the signature
				// digest, and each key type then signs that hash.
				using (HashAlgorithm rsaHashAlgorithm = CreateHashAlgorithm(this.signatureDigestAlgorithm))
				{
					byte[] contentHash = rsaHashAlgorithm.ComputeHash(messageToSign);

					string signatureOid = GetDigestString(this.signatureDigestAlgorithm);

					AsymmetricAlgorithm rsaKey = certificate.PrivateKey;
					RSACryptoServiceProvider rsaKeyProvider = rsaKey as RSACryptoServiceProvider;
					// An exportable CSP RSA key is copied into an ephemeral provider, with
					// PersistKeyInCsp set to false, and signed there with SignHash and the digest
					// OID.
					if (rsaKeyProvider != null && rsaKeyProvider.CspKeyContainerInfo.Exportable)
					{
						using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
						{
							rsa.PersistKeyInCsp = false;
							rsa.ImportParameters(rsaKeyProvider.ExportParameters(true));
							this.signature = rsa.SignHash(contentHash, signatureOid);
						}
					}
					else
					{
						DSACryptoServiceProvider dsaKeyProvider = rsaKey as DSACryptoServiceProvider;
						if (dsaKeyProvider != null && dsaKeyProvider.CspKeyContainerInfo.Exportable)
						{
							using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider())
							{
								dsa.PersistKeyInCsp = false;
								dsa.ImportParameters(dsaKeyProvider.ExportParameters(true));
								this.signature = SignDsaHash(dsa, contentHash);
							}
						}
						else if (rsaKey is DSA)
						{
							this.signature = SignDsaHash((DSA)rsaKey, contentHash);
						}
						else
						{
							// Any remaining key goes through the PKCS#1 formatter. The hash name
							// set here has to match the digest of contentHash, or CreateSignature
							// signs the wrong DigestInfo.
							RSAPKCS1SignatureFormatter rsaFormatter = new RSAPKCS1SignatureFormatter(rsaKey);
							switch (this.signatureDigestAlgorithm)
							{
								case PdfDigitalSignatureDigestAlgorithm.Sha1:
									rsaFormatter.SetHashAlgorithm("SHA1");
									break;
								case PdfDigitalSignatureDigestAlgorithm.Sha256:
									rsaFormatter.SetHashAlgorithm("SHA256");
									break;
								case PdfDigitalSignatureDigestAlgorithm.Sha384:
									rsaFormatter.SetHashAlgorithm("SHA384");
									break;
								case PdfDigitalSignatureDigestAlgorithm.Sha512:
									rsaFormatter.SetHashAlgorithm("SHA512");
									break;
							}

							this.signature = rsaFormatter.CreateSignature(contentHash);
						}
					}
				}
			}
			else
			{
				// Callback path: the callback gets the document content hash and the unhashed
				// attribute DER. It must put its result in Signature; if it leaves it null, no
				// timestamp is requested and GetSignedCmsBlobData returns null.
				PdfComputeSignatureEventData computeData = new PdfComputeSignatureEventData(this.contenthash, messageToSign);
				digitalSignature.OnComputeSignature(digitalSignature, computeData);
				this.signature = computeData.Signature;
			}

			// get signature timestamp (RFC 3161)
			if (digitalSignature.OnSignatureTimestampNeeded != null && this.signature != null)
			{
				// The timestamp covers the signature value, so with computeRequestHash set to true
				// it is hashed with the timestamp digest before being put in the request.
				PdfTimeStampEventData eventArgs = this.ComputeTimestampRequest(this.signature, digitalSignature.TimestampDigestAlgorithm, true);

				digitalSignature.OnSignatureTimestampNeeded(eventArgs);

				this.signatureTimestampToken = eventArgs.TimeStampToken;

				// A callback may return a full response instead of a bare token; ExtractRawPKCS7
				// takes the token out of it.
				if (this.signatureTimestampToken == null && eventArgs.TimeStampResponse != null)
				{
					this.signatureTimestampToken = ExtractRawPKCS7(eventArgs.TimeStampResponse);
				}
			}
		}

		/// <summary>
		/// Document timestamp path: the stream is hashed with the given digest, and that hash goes
		/// straight into the request. This overwrites contenthash, and if timestampNeeded is null
		/// the method returns whatever token is already stored.
		/// </summary>
		internal byte[] HandleSignatureTimestampNeeded(PdfDigitalSignatureDigestAlgorithm digestAlgorithm,
			SignatureTimestampNeeded timestampNeeded)
		{
			if (timestampNeeded != null)
			{
				this.contenthash = this.GetContenthash(this.dataStream, digestAlgorithm);
				PdfTimeStampEventData eventArgs = this.ComputeTimestampRequest(this.contenthash, digestAlgorithm, false);
				timestampNeeded(eventArgs);
				this.signatureTimestampToken = eventArgs.TimeStampToken;

				if (this.signatureTimestampToken == null && eventArgs.TimeStampResponse != null)
				{
					this.signatureTimestampToken = ExtractRawPKCS7(eventArgs.TimeStampResponse);
				}
			}

			return this.signatureTimestampToken;
		}

		/// <summary>
		/// Call this only after ComputeCmsSignature. The root is a content type OID with an
		/// explicit [0] SignedData holding version 1, the digest algorithm set, a content info with
		/// only an OID (so the content is detached), the [0] certificates and a single SignerInfo.
		/// </summary>
		internal byte[] GetSignedCmsBlobData()
		{
			if (this.signature == null)
			{
				return null;
			}

			Asn1Sequence rootSequence = new Asn1Sequence();
			rootSequence.Data.Add(new Asn1ObjectIdentifier("1.2.840.113549.1.7.2"));
			Asn1ContextSpecificSequence contentSequence = new Asn1ContextSpecificSequence(0, true);
			rootSequence.Data.Add(contentSequence);
			Asn1Sequence signedDataSequence = new Asn1Sequence();
			contentSequence.Data.Add(signedDataSequence);
			signedDataSequence.Data.Add(new Asn1Integer(1));
			signedDataSequence.Data.Add(this.GetDigestAlgorithm());
			Asn1Sequence contentInfoSequence = new Asn1Sequence();
			contentInfoSequence.Data.Add(new Asn1ObjectIdentifier("1.2.840.113549.1.7.1"));
			signedDataSequence.Data.Add(contentInfoSequence);

			Asn1ContextSpecificSequence certificatesSequence = new Asn1ContextSpecificSequence(0, true);
			signedDataSequence.Data.Add(certificatesSequence);

			int extraCertsIndex = 0;
			// Each certificate goes in as its raw DER without re-encoding. An empty list still
			// writes an empty [0] element.
			while (extraCertsIndex < this.extraCerts.Count)
			{
				certificatesSequence.Data.Add(new Asn1EncodedData(extraCerts[extraCertsIndex].RawData));
				extraCertsIndex++;
			}

			Asn1Set signerInfosSet = new Asn1Set();
			signedDataSequence.Data.Add(signerInfosSet);

			signerInfosSet.Data.Add(this.GetSignerInfoSequence());

			return rootSequence.ComputeDer();
		}

		/// <summary>
		/// Returns a SET with one AlgorithmIdentifier (OID plus NULL parameters).
		/// GetSignerInfoSequence takes its only element for the SignerInfo digest field.
		/// </summary>
		private Asn1Set GetDigestAlgorithm()
		{
			Asn1Set signerDigestAlgSet = new Asn1Set();

			Asn1Sequence signerDigestAlgSequence = new Asn1Sequence();
			string signerDigestOid = GetDigestString(this.signatureDigestAlgorithm);
			signerDigestAlgSequence.Data.Add(new Asn1ObjectIdentifier(signerDigestOid));
			signerDigestAlgSequence.Data.Add(new Asn1Null());
			signerDigestAlgSet.Data.Add(signerDigestAlgSequence);

			return signerDigestAlgSet;
		}

		/// <summary>
		/// Returns an empty string for any digest value other than the four listed.
		/// </summary>
		internal static string GetDigestString(PdfDigitalSignatureDigestAlgorithm digestAlgorithm)
		{
			string digestOid = "";

			switch (digestAlgorithm)
			{
				case PdfDigitalSignatureDigestAlgorithm.Sha1:
					digestOid = "1.3.14.3.2.26";
					break;
				case PdfDigitalSignatureDigestAlgorithm.Sha256:
					digestOid = "2.16.840.1.101.3.4.2.1";
					break;
				case PdfDigitalSignatureDigestAlgorithm.Sha384:
					digestOid = "2.16.840.1.101.3.4.2.2";
					break;
				case PdfDigitalSignatureDigestAlgorithm.Sha512:
					digestOid = "2.16.840.1.101.3.4.2.3";
					break;
			}

			return digestOid;
		}

		/// <summary>
		/// The signed attributes are rebuilt here from the fields rather than reused. contenthash,
		/// the revocation lists and the policy must still hold the values they had when
		/// ComputeCmsSignature signed, or the embedded attributes no longer match the signature.
		/// </summary>
		private Asn1Sequence GetSignerInfoSequence()
		{
			Asn1Sequence signedDataSequence = new Asn1Sequence();

			// version
			signedDataSequence.Data.Add(new Asn1Integer(1));

			// issuerAndSerialNumber
			X509Certificate2 certificate = this.certificate;
			Asn1Sequence issuerAndSerialNumber = new Asn1Sequence();
			issuerAndSerialNumber.Data.Add(new Asn1EncodedData(certificate.IssuerName.RawData));
			issuerAndSerialNumber.Data.Add(new Asn1Integer(certificate.SerialNumber));
			signedDataSequence.Data.Add(issuerAndSerialNumber);

			// digest algorithm
			signedDataSequence.Data.Add(GetDigestAlgorithm().Data[0]);

			// signed attributes
			signedDataSequence.Data.Add(this.GetSignedInfo(contenthash, crlInformation, ocspInformation, signaturePolicyIdentifier));

			// signature algorithm
			signedDataSequence.Data.Add(new Asn1Sequence()
			{
				Data = {
					new Asn1ObjectIdentifier(certificate.PublicKey.Oid.Value),
					new Asn1Null()
				}
			});

			// encryptedDigest
			signedDataSequence.Data.Add(new Asn1OctetString(this.signature));

			// The unsigned attributes [1] are written only when a timestamp token exists, so an
			// absent token leaves the SignerInfo ending at the signature value.
			if (this.signatureTimestampToken != null)
			{
				// unsignedAttrs [1]
				signedDataSequence.Data.Add(this.GetUnsignedAttrs());
			}

			return signedDataSequence;
		}

		/// <summary>
		/// The attributes come in a fixed order: content type, message digest, signing certificate,
		/// then the optional policy and revocation values. Both lists must be non-null because
		/// Count is read even when they are empty.
		/// </summary>
		private Asn1ContextSpecificSequence GetSignedInfo(byte[] contentHash, List<byte[]> crlInformation, List<byte[]> ocspInformation, byte[] signaturePolicyIdentifier)
		{
			Asn1ContextSpecificSequence signedInfo = new Asn1ContextSpecificSequence(0, true);
			signedInfo.Data.Add(this.GetSignedDataSequence());
			signedInfo.Data.Add(this.GetMessageDigest(contentHash));

			signedInfo.Data.Add(this.GetESSCertIDattribute(this.certificate, this.signatureDigestAlgorithm));

			if (signaturePolicyIdentifier != null)
			{
				signedInfo.Data.Add(this.GetSignaturePolicyIdentifier(signaturePolicyIdentifier));
			}

			// The revocation attribute is added only when at least one CRL or OCSP entry exists.
			if (crlInformation.Count > 0 || ocspInformation.Count > 0)
			{
				signedInfo.Data.Add(this.GetRevocationInfo(crlInformation, ocspInformation));
			}

			return signedInfo;
		}

		private Asn1Sequence GetSignedDataSequence()
		{
			Asn1Sequence result = new Asn1Sequence()
			{
				Data = { new Asn1ObjectIdentifier("1.2.840.113549.1.9.3") }
			};

			Asn1Set idAdobePP = new Asn1Set();
			idAdobePP.Data.Add(new Asn1ObjectIdentifier("1.2.840.113549.1.7.1"));
			result.Data.Add(idAdobePP);

			return result;
		}

		private Asn1Sequence GetMessageDigest(byte[] contentHash)
		{
			Asn1Sequence result = new Asn1Sequence()
			{
				Data = { new Asn1ObjectIdentifier("1.2.840.113549.1.9.4") }
			};

			Asn1Set messageDigestSet = new Asn1Set();
			messageDigestSet.Data.Add(new Asn1OctetString(contentHash));
			result.Data.Add(messageDigestSet);

			return result;
		}

		/// <summary>
		/// The certificate's raw DER is hashed with the given digest and nested as attribute, set,
		/// signingCertificateV2, certs, and one essCertIDv2 holding the algorithm and the hash.
		/// Unlike GetDigestAlgorithm, this AlgorithmIdentifier carries no NULL parameters.
		/// </summary>
		internal Asn1Sequence GetESSCertIDattribute(X509Certificate2 certificate, PdfDigitalSignatureDigestAlgorithm digestAlgorithm)
		{
			byte[] certificateHash = null;

			using (HashAlgorithm hashFunction = CreateHashAlgorithm(digestAlgorithm))
			{
				certificateHash = hashFunction.ComputeHash(certificate.RawData);
			}

			Asn1Sequence result = new Asn1Sequence()
			{
				Data = { new Asn1ObjectIdentifier("1.2.840.113549.1.9.16.2.47") }
			};
			{
				Asn1Set idAAObjectSigningCertificate = new Asn1Set();

				result.Data.Add(idAAObjectSigningCertificate);
				{
					Asn1Sequence signingCertificateV2 = new Asn1Sequence();
					idAAObjectSigningCertificate.Data.Add(signingCertificateV2);
					{
						Asn1Sequence certs = new Asn1Sequence();
						signingCertificateV2.Data.Add(certs);
						{
							Asn1Sequence essCertIDv2 = new Asn1Sequence();
							certs.Data.Add(essCertIDv2);
							{
								Asn1Sequence algorithmIdentifier = new Asn1Sequence();
								algorithmIdentifier.Data.Add(new Asn1ObjectIdentifier(GetDigestString(digestAlgorithm)));
								essCertIDv2.Data.Add(algorithmIdentifier);

								essCertIDv2.Data.Add(new Asn1OctetString(certificateHash));

								return result;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The caller's bytes are inserted as an already encoded value, so they must be complete
		/// DER.
		/// </summary>
		private Asn1Sequence GetSignaturePolicyIdentifier(byte[] signaturePolicyIdentifierValue)
		{
			Asn1Sequence result = new Asn1Sequence()
			{
				Data = { new Asn1ObjectIdentifier("1.2.840.113549.1.9.16.2.15") }
			};
			{
				Asn1Set signaturePolicyIdentifier = new Asn1Set();

				result.Data.Add(signaturePolicyIdentifier);
				{
					signaturePolicyIdentifier.Data.Add(new Asn1EncodedData(signaturePolicyIdentifierValue));
				}
			}

			return result;
		}

		/// <summary>
		/// CRLs go under [0] and OCSP responses under [1] within one sequence. Each list is written
		/// only when it is non-empty, and every entry is inserted as pre-encoded DER.
		/// </summary>
		internal Asn1Sequence GetRevocationInfo(List<byte[]> crlInformation, List<byte[]> ocspInformation)
		{
			Asn1Sequence revocationValue = new Asn1Sequence()
			{
				Data = { new Asn1ObjectIdentifier("1.2.840.113583.1.1.8") }
			};
			{
				Asn1Set revocationValues = new Asn1Set();
				revocationValue.Data.Add(revocationValues);
				{
					Asn1Sequence revocationValuesSeqence = new Asn1Sequence();
					revocationValues.Data.Add(revocationValuesSeqence);
					if (crlInformation.Count > 0)
					{
						Asn1ContextSpecificSequence crlVals = new Asn1ContextSpecificSequence(0, true);
						revocationValuesSeqence.Data.Add(crlVals);
						{
							Asn1Sequence crlValsItems = new Asn1Sequence();
							crlVals.Data.Add(crlValsItems);
							int crlIndex = 0;
							while (crlIndex < crlInformation.Count)
							{
								crlValsItems.Data.Add(new Asn1EncodedData(crlInformation[crlIndex]));
								crlIndex++;
							}
						}
					}

					if (ocspInformation.Count > 0)
					{
						Asn1ContextSpecificSequence ocspVals = new Asn1ContextSpecificSequence(1, true);
						revocationValuesSeqence.Data.Add(ocspVals);
						{
							Asn1Sequence ocspValsItems = new Asn1Sequence();
							ocspVals.Data.Add(ocspValsItems);
							int ocspIndex = 0;
							while (ocspIndex < ocspInformation.Count)
							{
								ocspValsItems.Data.Add(new Asn1EncodedData(ocspInformation[ocspIndex]));
								ocspIndex++;
							}
						}
					}

					return revocationValue;
				}
			}
		}

		private Asn1ContextSpecificSequence GetUnsignedAttrs()
		{
			Asn1ContextSpecificSequence result = new Asn1ContextSpecificSequence(1, true);
			result.Data.Add(GetTimestampToken(this.signatureTimestampToken));
			return result;
		}

		/// <summary>
		/// The token, itself a complete DER structure, becomes the only value of the attribute's
		/// SET.
		/// </summary>
		internal Asn1Sequence GetTimestampToken(byte[] timestampToken)
		{
			Asn1Sequence attribute = new Asn1Sequence()
			{
				Data = { new Asn1ObjectIdentifier("1.2.840.113549.1.9.16.2.14") }
			};
			{
				Asn1Set attributeValues = new Asn1Set();
				attribute.Data.Add(attributeValues);
				{
					attributeValues.Data.Add(new Asn1EncodedData(timestampToken));
					return attribute;
				}
			}
		}

		/// <summary>
		/// The stream is read in 64 KiB chunks, and the chunk that brings the running total up to
		/// the stream's Length is passed to TransformFinalBlock. For a 150,000-byte stream the
		/// reads are 65,536, 65,536 and 18,928 bytes, and the third one finishes the hash.
		/// </summary>
		private byte[] GetContenthash(ByteRangeStream dataStream, PdfDigitalSignatureDigestAlgorithm digestAlgorithm)
		{
			byte[] contenthash = null;
			using (HashAlgorithm hashAlgorithm = CreateHashAlgorithm(digestAlgorithm))
			{
				byte[] buffer = new byte[1024 * 64]; // 64kb
				int totalRead = 0;
				int bytesRead;

				while ((bytesRead = dataStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					totalRead += bytesRead;
					if (totalRead == dataStream.Length)
					{
						hashAlgorithm.TransformFinalBlock(buffer, 0, bytesRead);
					}
					else
					{
						int blockBytesRead = hashAlgorithm.TransformBlock(buffer, 0, bytesRead, buffer, 0);
					}
				}

				contenthash = hashAlgorithm.Hash;
			}

			return contenthash;
		}

		/// <summary>
		/// DSA signs only the leftmost bytes of the digest, up to the length of Q: a 32-byte
		/// SHA-256 hash with a 20-byte Q keeps its first 20 bytes.
		/// </summary>
		private static byte[] SignDsaHash(DSA dsa, byte[] hash)
		{
			// DSA uses only the leftmost bytes of the digest that fit the subgroup order.
			int qLength = dsa.ExportParameters(false).Q.Length;
			byte[] truncatedHash = hash;
			if (hash.Length > qLength)
			{
				truncatedHash = new byte[qLength];
				Array.Copy(hash, truncatedHash, qLength);
			}

			// CreateSignature returns r||s, which CMS carries as a DER SEQUENCE of two INTEGERs.
			byte[] rs = dsa.CreateSignature(truncatedHash);
			// r and s are equal halves of the output, so a 40-byte result gives 20 bytes each.
			int half = rs.Length / 2;
			byte[] r = EncodeDerInteger(rs, 0, half);
			byte[] s = EncodeDerInteger(rs, half, half);
			byte[] result = new byte[2 + r.Length + s.Length];
			result[0] = 0x30;
			// This is a single-byte DER length, which holds only while r and s together stay under
			// 128 bytes.
			result[1] = (byte)(r.Length + s.Length);
			Array.Copy(r, 0, result, 2, r.Length);
			Array.Copy(s, 0, result, 2 + r.Length, s.Length);
			return result;
		}

		/// <summary>
		/// Leading zero bytes are stripped, always leaving at least one byte, and a 0x00 is
		/// prepended when the high bit is set so the integer stays positive. For 20 bytes of 00 00
		/// 9A and so on, 18 bytes remain, one pad is added, and the output is 02 13 00 9A and so
		/// on.
		/// </summary>
		private static byte[] EncodeDerInteger(byte[] data, int offset, int length)
		{
			int start = offset;
			int end = offset + length;
			while (start < end - 1 && data[start] == 0)
			{
				start++;
			}

			int pad = (data[start] & 0x80) != 0 ? 1 : 0;
			byte[] result = new byte[2 + pad + end - start];
			result[0] = 0x02;
			result[1] = (byte)(pad + end - start);
			Array.Copy(data, start, result, 2 + pad, end - start);
			return result;
		}

		/// <summary>
		/// Returns null for any other digest value, so callers would fail when they hash with it.
		/// </summary>
		internal static HashAlgorithm CreateHashAlgorithm(PdfDigitalSignatureDigestAlgorithm signatureDigestAlgorithm)
		{
			HashAlgorithm hashAlgorithm = null;

			switch (signatureDigestAlgorithm)
			{
				case PdfDigitalSignatureDigestAlgorithm.Sha1:
					hashAlgorithm = new SHA1CryptoServiceProvider();
					break;
				case PdfDigitalSignatureDigestAlgorithm.Sha256:
					hashAlgorithm = new SHA256CryptoServiceProvider();
					break;
				case PdfDigitalSignatureDigestAlgorithm.Sha384:
					hashAlgorithm = new SHA384CryptoServiceProvider();
					break;
				case PdfDigitalSignatureDigestAlgorithm.Sha512:
					hashAlgorithm = new SHA512CryptoServiceProvider();
					break;
			}

			return hashAlgorithm;
		}

		/// <summary>
		/// Builds a timestamp request with version 1, a message imprint (digest OID, NULL, hash), a
		/// random non-negative nonce and certReq set to true. The event data carries both the hash
		/// and the request DER.
		/// </summary>
		internal PdfTimeStampEventData ComputeTimestampRequest(byte[] contentToStamp, PdfDigitalSignatureDigestAlgorithm digestAlgorithm, bool computeRequestHash)
		{
			byte[] contentHash = contentToStamp;

			if (computeRequestHash)
			{
				using (HashAlgorithm hashAlgorithm = CreateHashAlgorithm(digestAlgorithm))
				{
					contentHash = hashAlgorithm.ComputeHash(contentToStamp);
				}
			}

			Asn1Sequence algorithmIdentifier = new Asn1Sequence();
			algorithmIdentifier.Data.Add(new Asn1ObjectIdentifier(GetDigestString(digestAlgorithm)));
			algorithmIdentifier.Data.Add(new Asn1Null());

			Asn1Sequence messageImprint = new Asn1Sequence();
			messageImprint.Data.Add(algorithmIdentifier);
			messageImprint.Data.Add(new Asn1OctetString(contentHash));

			Asn1Sequence request = new Asn1Sequence();
			request.Data.Add(new Asn1Integer(1));
			request.Data.Add(messageImprint);
			Random random = new Random();
			request.Data.Add(new Asn1Integer(random.Next()));
			request.Data.Add(new Asn1Boolean(true));
			PdfTimeStampEventData eventArgs = new PdfTimeStampEventData(contentHash, request.ComputeDer());
			return eventArgs;
		}

		/// <summary>
		/// The response is split into status and token. The token's raw DER is returned only when
		/// the status integer is granted; any parsing exception is caught, so malformed input
		/// yields null.
		/// </summary>
		internal byte[] ExtractRawPKCS7(byte[] timeStampResponse)
		{
			byte[] timeStampToken = null;

			try
			{
				List<DerElement> timeStampResponseAsn1 = DerParser.SplitElements(timeStampResponse, 2);
				List<DerElement> timeStampResponseStatus = DerParser.SplitElements(timeStampResponseAsn1[0].Items[0].Content, 1);

				// The status is an INTEGER: tag at SaveToolbar[0], a one-byte length at [1], and the
				// value at [2]. A value of 0 means granted.
				if (timeStampResponseStatus[0].Tag == 2 && timeStampResponseStatus[0].RawData[2] == 0)
				{
					timeStampToken = timeStampResponseAsn1[0].Items[1].RawData;
				}
			}
			catch
			{
			}

			return timeStampToken;
		}

		/// <summary>
		/// Reads length bytes from startIndex as a big-endian integer: 0x01 0x2C gives 300.
		/// </summary>
		private int GetLength(byte[] value, int startIndex, int length)
		{
			int result = 0;

			for (int index = 0; index < length; index++)
			{
				result = (result << 8) | value[startIndex + index];
			}

			return result;
		}
	}
}
