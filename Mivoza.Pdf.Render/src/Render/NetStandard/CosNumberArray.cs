using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Reads a COS array of numbers (matrix, bounding box, domain, decode, dash array) as
    /// doubles; an entry that is not a number reads as 0.
    /// </summary>
    internal static class CosNumberArray
    {
        internal static double[] ToDoubles(PdfCosArray array)
        {
            double[] values = new double[array.Length];
            for (int i = 0; i < values.Length; i++)
            {
                PdfCosNumber number = array[i] as PdfCosNumber;
                if (number != null)
                {
                    values[i] = number.Value;
                }
            }
            return values;
        }
    }
}
