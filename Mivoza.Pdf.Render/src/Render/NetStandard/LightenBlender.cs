using System;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Lighten blend: per channel takes the larger of the two premultiplied colours, each weighted
    /// by the other layer's alpha.
    /// </summary>
    internal class LightenBlender : Blender
    {
        public LightenBlender()
        {
        }

        /// <summary>
        /// Packed ARGB overload, updating the backdrop in place.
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

                    // Only alpha is scaled by the mask here, because the colour is premultiplied
                    // by the already-masked alpha below.
                    if (captionHandle[urlHandle + index] < 255)
                    {
                        sa = (byte)(((sa * captionHandle[urlHandle + index]) + 255) >> 8);
                    }

                    if (sa != 0)
                    {
                        // Premultiplies the source: 200 at alpha 128 gives (25600 + 255) >> 8 =
                        // 100.
                        sr_ = (byte)(((sr * sa) + 255) >> 8);
                        sg_ = (byte)(((sg * sa) + 255) >> 8);
                        sb_ = (byte)(((sb * sa) + 255) >> 8);

                        alpha = (byte)((variableToken[rootSession + index] >> 24) & 0xff);
                        red = (byte)((variableToken[rootSession + index] >> 16) & 0xff);
                        green = (byte)((variableToken[rootSession + index] >> 8) & 0xff);
                        blue = (byte)((variableToken[rootSession + index]) & 0xff);

                        // Backdrop is premultiplied the same way before blending.
                        cr = (byte)(((red * alpha) + 255) >> 8);
                        cg = (byte)(((green * alpha) + 255) >> 8);
                        cb = (byte)(((blue * alpha) + 255) >> 8);

                        byte ca_ = (byte)(255 - alpha);
                        byte sa_ = (byte)(255 - sa);

                        // Max picks the lighter of source-over-backdrop-alpha and
                        // backdrop-over-source-alpha; the other two terms add each layer where the
                        // other is absent.
                        red = (byte)((Math.Max(sr_ * alpha, cr * sa) + sr_ * ca_ + cr * sa_ + 255) >> 8);
                        green = (byte)((Math.Max(sg_ * alpha, cg * sa) + sg_ * ca_ + cg * sa_ + 255) >> 8);
                        blue = (byte)((Math.Max(sb_ * alpha, cb * sa) + sb_ * ca_ + cb * sa_ + 255) >> 8);

                        // Result alpha is the union a + b - a*b, with +255 rounding the product
                        // up.
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));

                        red = (byte)Math.Min(255, (red * 255 + alpha / 2) / alpha);
                        green = (byte)Math.Min(255, (green * 255 + alpha / 2) / alpha);
                        blue = (byte)Math.Min(255, (blue * 255 + alpha / 2) / alpha);

                        variableToken[rootSession + index] = ((alpha << 24) + (red << 16) + (green << 8) + blue);
                    }
                }
            }
        }

        /// <summary>
        /// Byte overload with R, G, B, A per pixel; the mask is indexed one byte per pixel.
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

                        byte ca_ = (byte)(255 - alpha);
                        byte sa_ = (byte)(255 - sa);

                        red = (byte)((Math.Max(sr_ * alpha, cr * sa) + sr_ * ca_ + cr * sa_ + 255) >> 8);
                        green = (byte)((Math.Max(sg_ * alpha, cg * sa) + sg_ * ca_ + cg * sa_ + 255) >> 8);
                        blue = (byte)((Math.Max(sb_ * alpha, cb * sa) + sb_ * ca_ + cb * sa_ + 255) >> 8);

                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));

                        red = (byte)Math.Min(255, (red * 255 + alpha / 2) / alpha);
                        green = (byte)Math.Min(255, (green * 255 + alpha / 2) / alpha);
                        blue = (byte)Math.Min(255, (blue * 255 + alpha / 2) / alpha);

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
