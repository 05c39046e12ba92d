/*
 * Reads back an existing signature from a PDF signature dictionary. It turns the hex Contents
 * entry into bytes, splits those bytes as DER into ASN.1 objects, and walks the PKCS#7 SignedData
 * structure to find the signing certificate and the digest algorithm. The Certificate and
 * SignatureDigestAlgorithm properties decode on first use and keep a found result in fields.
 * GetByteRange checks the ByteRange array, which SaveSignedCopy and GetSignedBytes use to pick the
 * signed bytes out of the file stream. GetSignerInfo holds the structural checks shared by the
 * certificate lookup and the digest lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures.Asn1;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.DigitalSignatures
{
    public class PdfComputedDigitalSignature : PdfBaseDigitalSignature
    {
        /// <summary>
        /// Standard object identifiers, compared as dotted strings: the PKCS#7 signedData content
        /// type and the SHA-1, SHA-256, SHA-384 and SHA-512 digests.
        /// </summary>
        private const string cPKCS7SignedDataOid = "1.2.840.113549.1.7.2";
        private const string cSHA1Oid = "1.3.14.3.2.26";
        private const string cSHA256Oid = "2.16.840.1.101.3.4.2.1";
        private const string cSHA384Oid = "2.16.840.1.101.3.4.2.2";
        private const string cSHA512Oid = "2.16.840.1.101.3.4.2.3";

        internal PdfComputedDigitalSignature(PdfCosDictionary signatureFormField)
        {
            // Wraps the existing form field dictionary, and clears IsModified so that wrapping
            // alone does not count as a change to it.
            Signature = new PdfSignatureDictionary(signatureFormField);
            Signature.IsModified = false;
        }
        public PdfCosDictionary CosDictionary
        {
            get { return (Signature); }
        }
        public override X509Certificate2 Certificate
        {
            get
            {
                // Decodes lazily and keeps the result, but a null result is not kept, so each
                // later call decodes the Contents again.
                if (certificate == null)
                {
                    Asn1Object[] asn1Objects = DecodeSignature();
                    certificate = GetSigningCertificate(asn1Objects);
                }
                return (certificate);
            }
        }
        public override PdfDigitalSignatureDigestAlgorithm SignatureDigestAlgorithm
        {
            get
            {
                // Unknown also marks a value not yet read, so an unrecognised or missing algorithm
                // is looked up again on every call.
                if (digestAlgorithm == PdfDigitalSignatureDigestAlgorithm.Unknown)
                {
                    Asn1Object[] asn1Objects = DecodeSignature();
                    digestAlgorithm = GetDigestAlgorithm(asn1Objects);
                }
                return (digestAlgorithm);
            }
        }
        public string GetRawSignatureData()
        {
            string signatureData = null;
            // Yields null when Contents is absent or is not a raw string; otherwise it yields the
            // text as stored, angle brackets included.
            PdfCosRawString contents = Signature[PdfNames.Contents] as PdfCosRawString;
            if (contents != null)
            {
                signatureData = contents.Value;
            }
            return (signatureData);
        }
        public byte[] GetSignatureData()
        {
            byte[] signatureData = null;
            string signatureDataString = GetRawSignatureData();
            if (signatureDataString != null)
            {
                // Only the hex form <...> is parsed, and any other text gives null. Each pair of
                // hex digits becomes one byte: <30A1F> gives the inner 30A1F of length 5, so 2
                // bytes, 0x30 and 0xA1, and the trailing digit is dropped. A pair that does not
                // parse leaves b as 0, since TryParse sets its out value to zero on failure.
                if (signatureDataString.StartsWith("<") &&
                    signatureDataString.EndsWith(">"))
                {
                    signatureDataString = signatureDataString.Substring(1, signatureDataString.Length - 2);
                    signatureData = new byte[signatureDataString.Length / 2];
                    byte b = 0;
                    for (int i = 0; i < signatureData.Length; i++)
                    {
                        byte.TryParse(signatureDataString.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b);
                        signatureData[i] = b;
                    }
                }
            }
            return (signatureData);
        }
        public void SaveSignedCopy(Stream signedFile, Stream output)
        {
            // GetByteRange throws InvalidOperationException when ByteRange is missing, empty or
            // has an odd number of elements.
            long[] byteRange = GetByteRange();
            byte[] tempBuffer = new byte[65536];
            // Four elements mean two ranges. Between copying them, the raw signature text is
            // passed to PdfTokenWriter.Write for the output stream, so the output keeps
            // the order range, signature, range.
            if (byteRange.Length == 4)
            {
                CopyRange(signedFile, byteRange[0], byteRange[1], output, tempBuffer);
                string rawSignatureData = GetRawSignatureData();
                if (rawSignatureData != null)
                {
                    PdfTokenWriter.Write(output, rawSignatureData);
                }
                CopyRange(signedFile, byteRange[2], byteRange[3], output, tempBuffer);
            }
            else
            { 
                // Any other even count copies each (start, length) pair back to back with nothing
                // inserted between them; for example, [0 500 900 100 2000 40] writes 500 + 100 +
                // 40 bytes.
                for (int i = 0; i < byteRange.Length; i += 2)
                {
                    CopyRange(signedFile, byteRange[i], byteRange[i + 1], output, tempBuffer);
                }
            }
        }
        public byte[] GetSignedBytes(Stream signedFile)
        {
            long[] byteRange = GetByteRange();
            // The ranges are read as one continuous stream, so the result is every range joined in
            // array order.
            ByteRangeStream byteRangeStream = new ByteRangeStream(signedFile, byteRange);
            return (byteRangeStream.ReadAll());
        }
        public Asn1Object[] DecodeSignature()
        {
            Asn1Object[] asn1Objects = null;
            // Returns null when there is no hex Contents. Otherwise it returns the top-level DER
            // elements, and the lookups below treat the first one as the ContentInfo sequence.
            byte[] signatureData = GetSignatureData();
            if (signatureData != null)
            {
                List<DerElement> bytesRead = DerParser.SplitElements(signatureData, 999);
                List<Asn1Object> objectsRead = new List<Asn1Object>();
                DerParser.ToObjects(bytesRead, objectsRead);
                asn1Objects = objectsRead.ToArray();
            }
            return (asn1Objects);
        }
        byte[] ComputeHash(ByteRangeStream rangeStream, HashAlgorithm hashAlgorithm)
        {
            byte[] buffer = new byte[65536];
            int totalRead = 0;
            int bytesRead;
            // The last chunk is found by the running total reaching rangeStream.Length. With a
            // 100000-byte range and full reads, 65536 bytes go to TransformBlock and the last
            // 34464 go to TransformFinalBlock, after which Hash can be read.
            while ((bytesRead = rangeStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                totalRead += bytesRead;
                if (totalRead == rangeStream.Length)
                {
                    hashAlgorithm.TransformFinalBlock(buffer, 0, bytesRead);
                }
                else
                {
                    hashAlgorithm.TransformBlock(buffer, 0, bytesRead, buffer, 0);
                }
            }
            return (hashAlgorithm.Hash);
        }
        long[] GetByteRange()
        {
            PdfCosArray byteRange = Signature[PdfNames.ByteRange] as PdfCosArray;
            if (byteRange == null)
            {
                throw new InvalidOperationException("ByteRange entry is missing from the signature dictionary");
            }
            // Elements are read as int and widened to long, giving an array of (start, length)
            // pairs; for example, [0 840 17226 3000] becomes two pairs.
            int[] rangeElements = byteRange.ToIntArray();
            if (rangeElements.Length == 0)
            {
                throw new InvalidOperationException("ByteRange entry is empty");
            }
            if (rangeElements.Length % 2 == 1)
            {
                throw new InvalidOperationException("ByteRange entry has an invalid number of elements");
            }
            long[] longRangeElements = new long[rangeElements.Length];
            for (int i = 0; i < longRangeElements.Length; i++)
            {
                longRangeElements[i] = rangeElements[i];
            }
            return (longRangeElements);
        }
        /// <summary>
        /// Seeks to start and copies up to length bytes in buffer-sized pieces; the cast from
        /// Math.Min fits in an int because the value is bounded by the buffer size. A source that
        /// ends early stops the loop, so fewer bytes are written without an error.
        /// </summary>
        void CopyRange(Stream contentStream, long start, long length, Stream byteRangeStream, byte[] tempBuffer)
        {
            contentStream.Position = start;
            int bytesRead;
            while (length > 0 &&
                   (bytesRead = contentStream.Read(tempBuffer, 0, (int)Math.Min(length, tempBuffer.Length))) > 0)
            {
                byteRangeStream.Write(tempBuffer, 0, bytesRead);
                length -= bytesRead;
            }
        }
        X509Certificate2 GetSigningCertificate(Asn1Object[] asn1Objects)
        {
            // Returns null when nothing was decoded; otherwise the first object goes through the
            // SignerInfo checks, and a non-sequence also ends as null.
            if (asn1Objects == null ||
                asn1Objects.Length == 0)
            {
                return (null);
            }
            return FindSigningCertificate(asn1Objects[0] as Asn1Sequence);
        }
        /// <summary>
        /// Walks ContentInfo to its single SignerInfo. Element 0 must be the signedData OID, and
        /// element 1 a context-specific wrapper with NavigateMemory 0 that holds a SignedData
        /// sequence of at least four elements. The last element of that sequence must be a set with
        /// exactly one SignerInfo of five to seven elements. Any failed check returns null, and
        /// signedData is also passed back so callers can reach its certificates.
        /// </summary>
        Asn1Sequence GetSignerInfo(Asn1Sequence sequence, out Asn1Sequence signedData)
        {
            signedData = null;
            if (sequence == null ||
                sequence.Count == 0)
            {
                return (null);
            }
            Asn1ObjectIdentifier contentType = sequence[0] as Asn1ObjectIdentifier;
            if (contentType == null)
            {
                return (null);
            }
            if (contentType.Value != cPKCS7SignedDataOid)
            {
                return (null);
            }
            Asn1ContextSpecificSequence content = sequence[1] as Asn1ContextSpecificSequence;
            if (content == null ||
                content.NavigateMemory != 0)
            {
                return (null);
            }
            signedData = content[0] as Asn1Sequence;
            if (signedData == null ||
                signedData.Count < 4)
            {
                return (null);
            }
            Asn1Set signerInfos = signedData[signedData.Count - 1] as Asn1Set;
            if (signerInfos == null ||
                signerInfos.Count != 1)
            {
                return (null);
            }
            Asn1Sequence signerInfo = signerInfos[0] as Asn1Sequence;
            if (signerInfo == null ||
                signerInfo.Count < 5 || signerInfo.Count > 7)
            {
                return (null);
            }
            return (signerInfo);
        }
        X509Certificate2 FindSigningCertificate(Asn1Sequence sequence)
        {
            X509Certificate2 signingCertificate = null;
            Asn1Sequence signedData;
            Asn1Sequence signerInfo = GetSignerInfo(sequence, out signedData);
            if (signerInfo == null)
            {
                return (null);
            }
            // Only the sequence form of element 1 (issuer and serial number) leads to a
            // certificate search; when element 1 is context-specific, signingCertificate stays
            // null.
            Asn1ContextSpecificSequence version = signerInfo[1] as Asn1ContextSpecificSequence;
            if (version != null)
            {
                if (version.NavigateMemory != 0)
                {
                    return (null);
                }
            }
            else
            {
                Asn1Sequence issuerAndSerialNumber = signerInfo[1] as Asn1Sequence;
                if (issuerAndSerialNumber == null || issuerAndSerialNumber.Count != 2)
                {
                    return (null);
                }
                Asn1Integer serialNumber = issuerAndSerialNumber[1] as Asn1Integer;
                if (serialNumber == null)
                {
                    return (null);
                }
                // Element 3 of SignedData is read as the context-specific certificate list and
                // must have NavigateMemory 0.
                Asn1ContextSpecificSequence certificates = signedData[3] as Asn1ContextSpecificSequence;
                if (certificates == null ||
                    certificates.NavigateMemory != 0)
                {
                    return (null);
                }
                // The match compares serial numbers alone, against element 1 of each certificate's
                // TBSCertificate. The first match is re-encoded with ComputeDer and loaded as an
                // X509Certificate2, and the loop stops.
                for (int i = 0; i < certificates.Count; ++i)
                {
                    Asn1Sequence certificate = certificates[i] as Asn1Sequence;
                    if (certificate != null &&
                        certificate.Count > 0)
                    {
                        Asn1Sequence tbsCertificate = certificate[0] as Asn1Sequence;
                        if (tbsCertificate != null)
                        {
                            Asn1Integer certificateSerialNumber = tbsCertificate[1] as Asn1Integer;
                            if (certificateSerialNumber != null)
                            {
                                if (serialNumber.Equals(certificateSerialNumber))
                                {
                                    signingCertificate = new X509Certificate2(certificate.ComputeDer());
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return (signingCertificate);
        }
        PdfDigitalSignatureDigestAlgorithm GetDigestAlgorithm(Asn1Object[] asn1Objects)
        {
            if (asn1Objects == null ||
                asn1Objects.Length == 0)
            {
                return (PdfDigitalSignatureDigestAlgorithm.Unknown);
            }
            return (ReadDigestAlgorithm(asn1Objects[0] as Asn1Sequence));
        }
        PdfDigitalSignatureDigestAlgorithm ReadDigestAlgorithm(Asn1Sequence sequence)
        {
            PdfDigitalSignatureDigestAlgorithm digestAlgorithm = PdfDigitalSignatureDigestAlgorithm.Unknown;
            Asn1Sequence signedData;
            Asn1Sequence signerInfo = GetSignerInfo(sequence, out signedData);
            if (signerInfo == null)
            {
                return (digestAlgorithm);
            }
            // Index 2 of SignerInfo is the digest AlgorithmIdentifier. It must have one or two
            // elements, the OID optionally followed by its parameters.
            Asn1Sequence digestAlgorithmSequence = signerInfo[2] as Asn1Sequence;
            if (digestAlgorithmSequence == null ||
                digestAlgorithmSequence.Count < 1 || digestAlgorithmSequence.Count > 2)
            {
                return (digestAlgorithm);
            }
            Asn1ObjectIdentifier digestAlgorithmOid = digestAlgorithmSequence[0] as Asn1ObjectIdentifier;
            if (digestAlgorithmOid == null)
            {
                return (digestAlgorithm);
            }
            // Any OID other than the four listed leaves the result Unknown.
            switch (digestAlgorithmOid.Value)
            {
                case cSHA1Oid:
                    digestAlgorithm = PdfDigitalSignatureDigestAlgorithm.Sha1;
                    break;

                case cSHA256Oid:
                    digestAlgorithm = PdfDigitalSignatureDigestAlgorithm.Sha256;
                    break;

                case cSHA384Oid:
                    digestAlgorithm = PdfDigitalSignatureDigestAlgorithm.Sha384;
                    break;

                case cSHA512Oid:
                    digestAlgorithm = PdfDigitalSignatureDigestAlgorithm.Sha512;
                    break;
            }
            return (digestAlgorithm);
        }
    }
}
