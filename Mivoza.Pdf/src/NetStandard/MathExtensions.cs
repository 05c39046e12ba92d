namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Number helpers of the PDF functions.
    /// </summary>
    internal static class MathExtensions
    {
        /// <summary>
        /// Maps x linearly from [xMin, xMax] onto [yMin, yMax] (the Interpolate formula of the
        /// PDF reference, section 7.10); an empty source range gives yMin.
        /// </summary>
        internal static double EncodeValue(double x, double xMin, double xMax, double yMin, double yMax)
        {
            if (xMax == xMin)
            {
                return yMin;
            }
            return yMin + ((x - xMin) * (yMax - yMin) / (xMax - xMin));
        }
    }
}
