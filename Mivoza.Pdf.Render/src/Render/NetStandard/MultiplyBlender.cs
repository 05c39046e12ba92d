namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Multiply blend on premultiplied colours plus the uncovered parts of each layer.
    /// </summary>
    internal class MultiplyBlender : Blender
    {
        public MultiplyBlender()
        {
        }

        /// <summary>
        /// Packed ARGB overload; pixels with a zero mask or zero masked alpha are left as they are.
        /// </summary>
        internal override void Blend(int[] variableToken, int rootSession, int userDataLength, int[] propStoreMap, int generatorAvailable, byte[] captionHandle, int urlHandle)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;
            byte sr_, sg_, sb_;
            byte cr, cg, cb;
            for (int index = 0; index < userDataLength; index++)
            {
                if (captionHandle[urlHandle + index] != 0)
                {
                    sa = (byte)((propStoreMap[generatorAvailable + index] >> 24) & 0xff); // c_alpha
                    sr = (byte)((propStoreMap[generatorAvailable + index] >> 16) & 0xff); // c_red
                    sg = (byte)((propStoreMap[generatorAvailable + index] >> 8) & 0xff); // c_green
                    sb = (byte)((propStoreMap[generatorAvailable + index]) & 0xff); // c_blue

                    // Only alpha takes the mask, since the colour is premultiplied by it next.
                    if (captionHandle[urlHandle + index] < 255)
                    {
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

                        // Backdrop colour premultiplied by its own alpha, rounded up by the +255.
                        cr = (byte)(((red * alpha) + 255) >> 8);
                        cg = (byte)(((green * alpha) + 255) >> 8);
                        cb = (byte)(((blue * alpha) + 255) >> 8);

                        // Product term is the multiply mode; sr_*(255 - alpha) keeps the source
                        // where the backdrop is transparent, cr*(255 - sa) keeps the backdrop
                        // where the source is transparent. Opaque white over opaque 100 gives
                        // about 100.
                        red = (byte)((sr_ * cr + sr_ * (255 - alpha) + cr * (255 - sa)  + 255) >> 8);
                        green = (byte)((sg_ * cg + sg_ * (255 - alpha) + cg * (255 - sa) + 255) >> 8);
                        blue = (byte)((sb_ * cb + sb_ * (255 - alpha) + cb * (255 - sa) + 255) >> 8);

                        // Alpha union, e.g. 255 and any backdrop gives 255.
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
        /// Byte overload in R, G, B, A order, four bytes per pixel.
        /// </summary>
        internal override void Blend(byte[] variableToken, int rootSession, int userDataLength, byte[] propStoreMap, int generatorAvailable, byte[] captionHandle, int urlHandle)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;
            byte sr_, sg_, sb_;
            byte cr, cg, cb;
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

                        cr = (byte)(((red * alpha) + 255) >> 8);
                        cg = (byte)(((green * alpha) + 255) >> 8);
                        cb = (byte)(((blue * alpha) + 255) >> 8);

                        red = (byte)((sr_ * cr + sr_ * (255 - alpha) + cr * (255 - sa) + 255) >> 8);
                        green = (byte)((sg_ * cg + sg_ * (255 - alpha) + cg * (255 - sa) + 255) >> 8);
                        blue = (byte)((sb_ * cb + sb_ * (255 - alpha) + cb * (255 - sa) + 255) >> 8);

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
