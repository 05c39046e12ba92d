namespace Mivoza.Pdf.Render.NetStandard
{
    class FormEditor
    {
        /// <summary>
        /// Holds two coordinates plus a 32-entry buffer.
        /// </summary>
        internal double variableToken, rootSession;
        internal double[] userDataLength;

        internal FormEditor()
        {
            userDataLength = new double[32];
        }
    }
}
