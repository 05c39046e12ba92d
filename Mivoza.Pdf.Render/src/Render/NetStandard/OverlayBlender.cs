namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Overlay blend: the branch is chosen by the backdrop channel against backdrop alpha, the
    /// mirror of the hard-light routine.
    /// </summary>
    internal class OverlayBlender : Blender
    {
        public OverlayBlender()
        {
        }

        /// <summary>
        /// Packed ARGB overload working on premultiplied values.
        /// </summary>
        internal override void Blend(int[] destination, int destinationOffset, int count, int[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;
            for (int index = 0; index < count; index++)
            {
                if (mask[maskOffset + index] != 0)
                {
                    sa = (byte)((source[sourceOffset + index] >> 24) & 0xff); // c_alpha
                    sr = (byte)((source[sourceOffset + index] >> 16) & 0xff); // c_red
                    sg = (byte)((source[sourceOffset + index] >> 8) & 0xff); // c_green
                    sb = (byte)((source[sourceOffset + index]) & 0xff); // c_blue

                    // Here colour and alpha are both scaled by the mask before premultiplying the
                    // colour by the unmasked source alpha.
                    if (mask[maskOffset + index] < 255)
                    {
                        sr = (byte)(((sr * mask[maskOffset + index]) + 255) >> 8);
                        sg = (byte)(((sg * mask[maskOffset + index]) + 255) >> 8);
                        sb = (byte)(((sb * mask[maskOffset + index]) + 255) >> 8);
                        sa = (byte)(((sa * mask[maskOffset + index]) + 255) >> 8);
                    }

                    if (sa != 0)
                    {
                        byte sr_ = (byte)(((sr * ((source[sourceOffset + index] >> 24) & 0xff)) + 255) >> 8);
                        byte sg_ = (byte)(((sg * ((source[sourceOffset + index] >> 24) & 0xff)) + 255) >> 8);
                        byte sb_ = (byte)(((sb * ((source[sourceOffset + index] >> 24) & 0xff)) + 255) >> 8);
                        alpha = (byte)((destination[destinationOffset + index] >> 24) & 0xff);
                        red = (byte)((destination[destinationOffset + index] >> 16) & 0xff);
                        green = (byte)((destination[destinationOffset + index] >> 8) & 0xff);
                        blue = (byte)((destination[destinationOffset + index]) & 0xff);
                        // Backdrop colour premultiplied by backdrop alpha.
                        byte cr = (byte)(((red * alpha) + 255) >> 8);
                        byte cg = (byte)(((green * alpha) + 255) >> 8);
                        byte cb = (byte)(((blue * alpha) + 255) >> 8);

                        byte ca_ = (byte)(255 - alpha);
                        byte sa_ = (byte)(255 - sa);

                        // Dark backdrop (2*cr < alpha) uses the doubled product; otherwise the
                        // screen-like form subtracts alpha * sa, with +255 rounding only in that
                        // branch.
                        red = (byte)(((2 * cr < alpha ? (2 * sr_ * cr + sr_ * ca_ + cr * sa_) : sr_ * (255 + alpha) + cr * (255 + sa) - 2 * cr * sr_ - alpha * sa + 255)) >> 8);
                        green = (byte)((2 * cg < alpha ? (2 * sg_ * cg + sg_ * ca_ + cg * sa_) : sg_ * (255 + alpha) + cg * (255 + sa) - 2 * cg * sg_ - alpha * sa + 255) >> 8);
                        blue = (byte)((2 * cb < alpha ? (2 * sb_ * cb + sb_ * ca_ + cb * sa_) : (sb_ * (255 + alpha) + cb * (255 + sa) - 2 * cb * sb_ - alpha * sa + 0xff)) >> 8);

                        // Alpha union of source and backdrop.
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));
                        red = (byte)System.Math.Min(255, (red * 255 + alpha / 2) / alpha);
                        green = (byte)System.Math.Min(255, (green * 255 + alpha / 2) / alpha);
                        blue = (byte)System.Math.Min(255, (blue * 255 + alpha / 2) / alpha);

                        destination[destinationOffset + index] = ((alpha << 24) + (red << 16) + (green << 8) + blue);
                    }
                }
            }
        }

        /// <summary>
        /// Byte overload: it reads unpremultiplied channels and uses the same hard-light algebra
        /// with the test on the backdrop channel instead of the source.
        /// </summary>
        internal override void Blend(byte[] destination, int destinationOffset, int count, byte[] source, int sourceOffset, byte[] mask, int maskOffset)
        {
            byte alpha, red, green, blue;
            byte sa, sr, sg, sb;
            for (int index = 0; index < count; index++)
            {
                if (mask[maskOffset + index] != 0)
                {
                    sr = source[sourceOffset + 4 * index]; // c_red
                    sg = source[sourceOffset + 4 * index + 1]; // c_green
                    sb = source[sourceOffset + 4 * index + 2]; // c_blue
                    sa = source[sourceOffset + 4 * index + 3]; // c_alpha

                    if (mask[maskOffset + index] < 255)
                    {
                        sr = (byte)(((sr * mask[maskOffset + index]) + 255) >> 8);
                        sg = (byte)(((sg * mask[maskOffset + index]) + 255) >> 8);
                        sb = (byte)(((sb * mask[maskOffset + index]) + 255) >> 8);
                        sa = (byte)(((sa * mask[maskOffset + index]) + 255) >> 8);
                    }

                    if (sa != 0)
                    {
                        red = destination[destinationOffset + 4 * index];
                        green = destination[destinationOffset + 4 * index + 1];
                        blue = destination[destinationOffset + 4 * index + 2];
                        alpha = destination[destinationOffset + 4 * index + 3];

                        // sa_ here is one minus backdrop alpha and da_ is one minus source alpha.
                        var sa_ = (byte)(255 - alpha);
                        var da_ = (byte)(255 - sa);
                        var alpha_precomp = alpha * sa;

                        red = (byte)((2 * red < alpha ? (2 * sr * red + sr * sa_ + red * da_) : (alpha_precomp - 2 * (alpha - red) * (sa - sr) + sr * sa_ + red * da_ + 255)) >> 8);
                        green = (byte)((2 * green < alpha ? (2 * sg * green + sg * sa_ + green * da_) : (alpha_precomp - 2 * (alpha - green) * (sa - sg) + sg * sa_ + green * da_ + 255)) >> 8);
                        blue = (byte)((2 * blue < alpha ? (2 * sb * blue + sb * sa_ + blue * da_) : (alpha_precomp - 2 * (alpha - blue) * (sa - sb) + sb * sa_ + blue * da_ + 255)) >> 8);
                        // Alpha union, computed after the colour channels since they read the old
                        // backdrop alpha.
                        alpha = (byte)(sa + alpha - ((sa * alpha + 255) >> 8));
                        destination[destinationOffset + 4 * index] = red;
                        destination[destinationOffset + 4 * index + 1] = green;
                        destination[destinationOffset + 4 * index + 2] = blue;
                        destination[destinationOffset + 4 * index + 3] = alpha;
                    }
                }
            }
        }
    }
}
