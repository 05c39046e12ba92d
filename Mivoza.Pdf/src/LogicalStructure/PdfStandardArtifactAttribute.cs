/*
 * Describes an artifact as a structure element attribute whose O entry the constructor sets to
 * Artifact. Type and Subtype are stored as the enum member's name with a slash prefix and parsed
 * back through ParseEnum. BoundingBox reads or writes the BBox array.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    public class PdfStandardArtifactAttribute : PdfStructureElementAttribute
    {
        public PdfStandardArtifactAttribute()
        {
            CosDictionary[PdfNames.O] = PdfNames.Artifact;
        }

        public PdfStandardArtifactType Type
        {
            get
            {
                // A missing Type entry reads as an empty string, with Layout passed to ParseEnum
                // as the default.
                return Mivoza.Pdf.NetStandard.PdfSyntaxUtility.ParseEnum(CosDictionary.GetKeyValueAsString(PdfNames.Type, ""), PdfStandardArtifactType.Layout);
            }

            set
            {
                CosDictionary[PdfNames.Type] = new PdfCosName("/" + value.ToString());
            }
        }

        public PdfStandardArtifactSubtype Subtype
        {
            get
            {
                return Mivoza.Pdf.NetStandard.PdfSyntaxUtility.ParseEnum(CosDictionary.GetKeyValueAsString(PdfNames.Subtype, ""), PdfStandardArtifactSubtype.Unknown);
            }

            set
            {
                CosDictionary[PdfNames.Subtype] = new PdfCosName("/" + value.ToString());
            }
        }

        /// <summary>
        /// Gets or sets rectangle.
        /// </summary>
        public PdfStandardRectangle BoundingBox
        {
            get
            {
                PdfStandardRectangle result = null;
                PdfCosArray cosArr = CosDictionary[PdfNames.BBox] as PdfCosArray;

                if (cosArr != null)
                {
                    // Only an array of exactly four entries becomes a rectangle; any other length,
                    // or a BBox that is not an array, gives null.
                    if (cosArr.Length == 4)
                    {
                        result = new PdfStandardRectangle(cosArr.ToDoubleArray());
                    }
                }

                return result;
            }

            set
            {
                CosDictionary[PdfNames.BBox] = value == null ? null : value.MediaBoxArray;
            }
        }
    }
}
