/*
 * Builds a new signature dictionary with room reserved for a detached PKCS#7 signature, and leaves
 * making the signature bytes to CreateSignature, which subclasses override.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.DigitalSignatures
{
    public class PdfCustomDigitalSignature : PdfBaseDigitalSignature
    {
        protected PdfCustomDigitalSignature(int signatureSize)
        {
            contentsLength = signatureSize;
            Signature = new PdfSignatureDictionary(this);
            // ByteRange starts as a bracketed run of spaces, and Contents as the hex text of
            // signatureSize zero bytes, two digits per byte.
            Signature[PdfNames.ByteRange] = new PdfCosRawString("[                                ]");
            Signature[PdfNames.Type] = PdfNames.Sig;
            Signature[PdfNames.Filter] = new PdfCosName("/Adobe.PPKLite");
            Signature[PdfNames.SubFilter] = new PdfCosName("/adbe.pkcs7.detached");
            Signature[PdfNames.M] = new PdfCosString(PdfTokenConverter.FormatDate(DateTime.Now));
            string signatureReserveBlock = PdfTokenConverter.FormatHexString(new byte[signatureSize]);
            Signature[PdfNames.Contents] = new PdfCosRawString(signatureReserveBlock);
        }
        internal override byte[] BatchBuildMenu(ByteRangeStream contentStream)
        {
            return (CreateSignature(contentStream));
        }
        /// <summary>
        /// Returns the size given to the constructor, the same count used for the zero-filled
        /// Contents.
        /// </summary>
        internal override int ConnectRegistry()
        {
            return (contentsLength);
        }
        /// <summary>
        /// Receives the content stream from BatchBuildMenu; this base version returns an empty
        /// array.
        /// </summary>
        public virtual byte[] CreateSignature(Stream contentToBeSigned)
        {
            return (new byte[0]);
        }
    }
}
