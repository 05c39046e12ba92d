namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A QR symbol as a grid of modules, the quiet zones included: 0 is a dark module (painted in
    /// the bar colour), 1 a light one. Rows run top to bottom.
    /// </summary>
    internal class QrModuleMatrix
    {
        private sbyte[][] variableToken;

        internal QrModuleMatrix(sbyte[][] modules)
        {
            this.variableToken = modules;
        }

        internal sbyte[][] GetModules()
        {
            return this.variableToken;
        }

        /// <summary>
        /// Width in modules.
        /// </summary>
        internal int GetWidth()
        {
            return this.variableToken.Length > 0 ? this.variableToken[0].Length : 0;
        }

        /// <summary>
        /// Height in modules.
        /// </summary>
        internal int GetHeight()
        {
            return this.variableToken.Length;
        }
    }
}
