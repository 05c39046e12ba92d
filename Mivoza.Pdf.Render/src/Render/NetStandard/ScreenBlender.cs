namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Screen blend on premultiplied colours: s + c - s*c per channel, which never goes darker than
    /// either input.
    /// </summary>
    internal class ScreenBlender : Blender
    {
        public ScreenBlender()
        {
        }

        /// <summary>
        /// Packed ARGB overload; zero mask or zero masked alpha leaves the pixel unchanged.
        /// </summary>
        internal override void Blend(int[] variableToken, int rootSession, int userDataLength, int[] propStoreMap, int generatorAvailable, byte[] captionHandle, int urlHandle)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;
            byte sr_, sg_, sb_;
            for (int index = 0; index < userDataLength; index++)
            {
                if (captionHandle[urlHandle + index] != 0)
                {
                    sa = (byte)((propStoreMap[generatorAvailable + index] >> 24) & 0xff); // c_alpha
                    sr = (byte)((propStoreMap[generatorAvailable + index] >> 16) & 0xff); // c_red
                    sg = (byte)((propStoreMap[generatorAvailable + index] >> 8) & 0xff); // c_green
                    sb = (byte)((propStoreMap[generatorAvailable + index]) & 0xff); // c_blue

                    // Mask scales colour and alpha; colour is then premultiplied by the masked
                    // alpha.
                    if (captionHandle[urlHandle + index] < 255)
                    {
                        sr = (byte)(((sr * captionHandle[urlHandle + index]) + 255) >> 8);
                        sg = (byte)(((sg * captionHandle[urlHandle + index]) + 255) >> 8);
                        sb = (byte)(((sb * captionHandle[urlHandle + index]) + 255) >> 8);
                        sa = (byte)(((sa * captionHandle[urlHandle + index]) + 255) >> 8);
                    }

                    if (sa != 0)
                    {
                        sr_ = (byte)(((sr * sa) + 255) >> 8);
                        sg_ = (byte)(((sg * sa) + 255) >> 8);
                        sb_ = (byte)(((sb * sa) + 255) >> 8);
                        alpha = (byte)((variableToken[rootSession + index] >> 24) & 0xff);
                        red = (byte)((variableToken[rootSession + index] >> 16) & 0xff);
                        green = (byte)((variableToken[rootSession + index] >> 8) & 0xff);
                        blue = (byte)((variableToken[rootSession + index]) & 0xff);
                        byte cr = (byte)(((red * alpha) + 255) >> 8);
                        byte cg = (byte)(((green * alpha) + 255) >> 8);
                        byte cb = (byte)(((blue * alpha) + 255) >> 8);

                        // Screen of 128 and 128 gives 128 + 128 - 64 = 192; the +255 rounds the
                        // product up.
                        blue = (byte)(sb_ + cb - ((sb_ * cb + 255) >> 8));
                        red = (byte)(sr_ + cr - ((sr_ * cr + 255) >> 8));
                        green = (byte)(sg_ + cg - ((sg_ * cg + 255) >> 8));
                        // Alpha uses the same screen formula, which is the alpha union.
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));
                        red = (byte)System.Math.Min(255, (red * 255 + alpha / 2) / alpha);
                        green = (byte)System.Math.Min(255, (green * 255 + alpha / 2) / alpha);
                        blue = (byte)System.Math.Min(255, (blue * 255 + alpha / 2) / alpha);
                        variableToken[rootSession + index] = ((alpha << 24) + (red << 16) + (green << 8) + blue);
                    }
                }
            }
        }

        /// <summary>
        /// Byte overload with R, G, B, A per pixel and one mask byte per pixel.
        /// </summary>
        internal override void Blend(byte[] variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, byte[] captionHandle, int urlHandle)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;
            byte sr_, sg_, sb_;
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
                        sr_ = (byte)(((sr * sa) + 255) >> 8);
                        sg_ = (byte)(((sg * sa) + 255) >> 8);
                        sb_ = (byte)(((sb * sa) + 255) >> 8);

                        red = variableToken[rootSession + 4 * index];
                        green = variableToken[rootSession + 4 * index + 1];
                        blue = variableToken[rootSession + 4 * index + 2];
                        alpha = variableToken[rootSession + 4 * index + 3];

                        byte cr = (byte)(((red * alpha) + 255) >> 8);
                        byte cg = (byte)(((green * alpha) + 255) >> 8);
                        byte cb = (byte)(((blue * alpha) + 255) >> 8);

                        blue = (byte)(sb_ + cb - ((sb_ * cb + 255) >> 8));
                        red = (byte)(sr_ + cr - ((sr_ * cr + 255) >> 8));
                        green = (byte)(sg_ + cg - ((sg_ * cg + 255) >> 8));
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));
                        red = (byte)System.Math.Min(255, (red * 255 + alpha / 2) / alpha);
                        green = (byte)System.Math.Min(255, (green * 255 + alpha / 2) / alpha);
                        blue = (byte)System.Math.Min(255, (blue * 255 + alpha / 2) / alpha);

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
