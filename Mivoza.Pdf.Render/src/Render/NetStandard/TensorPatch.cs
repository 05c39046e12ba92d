namespace Mivoza.Pdf.Render.NetStandard
{
    class TensorPatch
    {
        internal TensorPatch()
        {
            // Four 32-entry double arrays, sized to match the four rows of PatchControlPoint below.
            rootSession = new double[4][];
            for (int i = 0; i < 4; i++) 
                rootSession[i] = new double[32];

            // A 4 by 4 grid in which every PatchControlPoint is created up front, so no entry is ever
            // null after construction.
            variableToken = new PatchControlPoint[4][];
            for (int i = 0; i < variableToken.Length; i++)
            {
                variableToken[i] = new PatchControlPoint[4];
                for (int j = 0; j < variableToken[i].Length; j++) variableToken[i][j] = new PatchControlPoint();
            }
        }

        internal PatchControlPoint[][] variableToken;
        internal double[][] rootSession;
    }
}
