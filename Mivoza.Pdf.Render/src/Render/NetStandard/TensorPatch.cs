namespace Mivoza.Pdf.Render.NetStandard
{
    class TensorPatch
    {
        internal TensorPatch()
        {
            // Four 32-entry double arrays, sized to match the four rows of PatchControlPoint below.
            this.colors = new double[4][];
            for (int i = 0; i < 4; i++) 
                this.colors[i] = new double[32];

            // A 4 by 4 grid in which every PatchControlPoint is created up front, so no entry is ever
            // null after construction.
            this.points = new PatchControlPoint[4][];
            for (int i = 0; i < this.points.Length; i++)
            {
                this.points[i] = new PatchControlPoint[4];
                for (int j = 0; j < this.points[i].Length; j++) this.points[i][j] = new PatchControlPoint();
            }
        }

        internal PatchControlPoint[][] points;
        internal double[][] colors;
    }
}
