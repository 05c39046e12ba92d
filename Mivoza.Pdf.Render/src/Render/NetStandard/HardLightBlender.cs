namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Hard-light style blend: the choice per channel is made by comparing twice the source channel
    /// with the source alpha, so the source decides between the multiply-like and screen-like
    /// branch.
    /// </summary>
    internal class HardLightBlender : Blender
    {
        public HardLightBlender()
        {
        }

        /// <summary>
        /// Packed overload: each int holds A in bits 24-31, then R, G, B; the backdrop array is
        /// updated in place for userDataLength pixels starting at rootSession.
        /// </summary>
        internal override void Blend(int[] variableToken, int rootSession, int userDataLength, int[] propStoreMap, int generatorAvailable, byte[] captionHandle, int urlHandle)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;

            for (int index = 0; index < userDataLength; index++)
            {
                // A zero mask byte leaves the backdrop pixel untouched.
                if (captionHandle[urlHandle + index] != 0)
                {
                    sa = (byte)((propStoreMap[generatorAvailable + index] >> 24) & 0xff); // c_alpha
                    sr = (byte)((propStoreMap[generatorAvailable + index] >> 16) & 0xff); // c_red
                    sg = (byte)((propStoreMap[generatorAvailable + index] >> 8) & 0xff); // c_green
                    sb = (byte)((propStoreMap[generatorAvailable + index]) & 0xff); // c_blue

                    // Full coverage (255) skips scaling; otherwise colour and alpha are both
                    // scaled, e.g. 200 * 128 + 255 >> 8 = 100.
                    if (captionHandle[urlHandle + index] < 255)
                    {
                        sr = (byte)(((sr * captionHandle[urlHandle + index]) + 255) >> 8);
                        sg = (byte)(((sg * captionHandle[urlHandle + index]) + 255) >> 8);
                        sb = (byte)(((sb * captionHandle[urlHandle + index]) + 255) >> 8);
                        sa = (byte)(((sa * captionHandle[urlHandle + index]) + 255) >> 8);
                    }

                    // A fully transparent source after masking would change nothing, so the pixel
                    // is skipped.
                    if (sa != 0)
                    {
                        alpha = (byte)((variableToken[rootSession + index] >> 24) & 0xff);
                        red = (byte)((variableToken[rootSession + index] >> 16) & 0xff);
                        green = (byte)((variableToken[rootSession + index] >> 8) & 0xff);
                        blue = (byte)((variableToken[rootSession + index]) & 0xff);

                        // Despite the name, sa_ is one minus the backdrop alpha and da_ is one
                        // minus the source alpha.
                        var sa_ = (byte)(255 - alpha);
                        var da_ = (byte)(255 - sa);

                        var alpha_ = alpha * sa;

                        // Products are in 0..65025 scale and shifted by 8; the +255 rounds up only
                        // in the screen-like branch.
                        red = (byte)((2 * sr < sa ? (2 * sr * red + sr * sa_ + red * da_) : (alpha_ - 2 * (alpha - red) * (sa - sr) + sr * sa_ + red * da_ + 255)) >> 8);
                        green = (byte)((2 * sg < sa ? (2 * sg * green + sg * sa_ + green * da_) : (alpha_ - 2 * (alpha - green) * (sa - sg) + sg * sa_ + green * da_ + 255)) >> 8);
                        blue = (byte)((2 * sb < sa ? (2 * sb * blue + sb * sa_ + blue * da_) : (alpha_ - 2 * (alpha - blue) * (sa - sb) + sb * sa_ + blue * da_ + 255)) >> 8);
                        // Union of alphas: 128 and 128 give 128 + 128 - 64 = 192.
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));

                        // Alpha above 127 sets the sign bit of the int, which is expected for this
                        // packing.
                        variableToken[rootSession + index] = ((alpha << 24) + (red << 16) + (green << 8) + blue);
                    }
                }
            }
        }

        /// <summary>
        /// Byte overload: four bytes per pixel in R, G, B, A order, so index is scaled by 4 for
        /// both arrays; the mask stays one byte per pixel.
        /// </summary>
        internal override void Blend(byte[] variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, byte[] captionHandle, int urlHandle)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;

            for (int index = 0; index < userDataLength; index++)
            {
                if (captionHandle[urlHandle + index] != 0)
                {
                    sr = propStoreMap[generatorAvailable + 4 * index]; // c_red
                    sg = propStoreMap[generatorAvailable + 4 * index + 1]; // c_green
                    sb = propStoreMap[generatorAvailable + 4 * index + 2]; // c_blue
                    sa = propStoreMap[generatorAvailable + 4 * index + 3]; // c_alpha

                    if (captionHandle[urlHandle + index] < 255)
                    {
                        sr = (byte)(((sr * captionHandle[urlHandle + index]) + 255) >> 8);
                        sg = (byte)(((sg * captionHandle[urlHandle + index]) + 255) >> 8);
                        sb = (byte)(((sb * captionHandle[urlHandle + index]) + 255) >> 8);
                        sa = (byte)(((sa * captionHandle[urlHandle + index]) + 255) >> 8);
                    }

                    if (sa != 0)
                    {
                        red = variableToken[rootSession + 4 * index];
                        green = variableToken[rootSession + 4 * index + 1];
                        blue = variableToken[rootSession + 4 * index + 2];
                        alpha = variableToken[rootSession + 4 * index + 3];

                        var sa_ = (byte)(255 - alpha);
                        var da_ = (byte)(255 - sa);
                        var alpha_ = alpha * sa;

                        red = (byte)((2 * sr < sa ? (2 * sr * red + sr * sa_ + red * da_) : (alpha_ - 2 * (alpha - red) * (sa - sr) + sr * sa_ + red * da_ + 255)) >> 8);
                        green = (byte)((2 * sg < sa ? (2 * sg * green + sg * sa_ + green * da_) : (alpha_ - 2 * (alpha - green) * (sa - sg) + sg * sa_ + green * da_ + 255)) >> 8);
                        blue = (byte)((2 * sb < sa ? (2 * sb * blue + sb * sa_ + blue * da_) : (alpha_ - 2 * (alpha - blue) * (sa - sb) + sb * sa_ + blue * da_ + 255)) >> 8);
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));

                        variableToken[rootSession + 4 * index] = red;
                        variableToken[rootSession + 4 * index + 1] = green;
                        variableToken[rootSession + 4 * index + 2] = blue;
                        variableToken[rootSession + 4 * index + 3] = alpha;
                    }
                }
            }
        }
    }
}
