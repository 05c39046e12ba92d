using System;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an PDF RGB device-dependent color.
    /// </summary>
    public class PdfRgbColor : PdfColor
    {

        /// <summary>
        /// Each channel is a full 0-255 byte, so any value is valid and no range check is needed.
        /// </summary>
        private byte red;
        private byte green;
        private byte blue;

        /// <summary>
        /// Initializes an instance of the PdfRGBColor object.
        /// </summary>
        public PdfRgbColor()
            : base(new PdfRgbColorSpace())
        {
        }

        /// <summary>
        /// Initializes an instance of the PdfRGBColor object with specified red, green and blue values.
        /// </summary>
        /// <param name="r">RGB color red value.</param>
        /// <param name="g">RGB color green value.</param>
        /// <param name="b">RGB color blue value.</param>
        public PdfRgbColor(byte r, byte g, byte b)
            : this()
        {
            this.red = r;
            this.green = g;
            this.blue = b;
        }

        /// <summary>
        /// Gets or sets color red value.
        /// </summary>
        public byte R
        {
            get
            {
                return red;
            }
            set
            {
                red = value;
            }
        }

        /// <summary>
        /// Gets or sets color green value.
        /// </summary>
        public byte G
        {
            get
            {
                return green;
            }
            set
            {
                green = value;
            }
        }

        /// <summary>
        /// Gets or sets color blue value.
        /// </summary>
        public byte B
        {
            get
            {
                return blue;
            }
            set
            {
                blue = value;
            }
        }

        /// <summary>
        /// Determines whether obj color equals.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>Return true if colors are equals otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // An object of any other type, or null, gives false; equality never considers the
            // color space.
            PdfRgbColor color = obj as PdfRgbColor;

            if (color == null)
            {
                return false;
            }

            // Equal channels give true, matching the hash below, so equal colors hash alike.
            if (color.R == red && color.G == green && color.B == blue)
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // The channels are packed into one int without overlap, e.g. (1, 2, 3) gives 65536 +
            // 512 + 3 = 66051, so distinct colors get distinct hashes.
            return ((red << 16) + (green << 8) + blue).GetHashCode();
        }

        public override PdfColor Copy()
        {
            // The copy shares no state with this instance, so later changes to R, G or B on either
            // stay separate.
            return new PdfRgbColor(red, green, blue);
        }

        public override PdfRgbColor ToRgbColor()
        {
            // The instance itself is returned, not a copy, so changing the result's channels
            // changes this color too.
            return this;
        }

        /// <summary>
        /// Writes three components scaled to 0..1 starting at startIndex; the array must hold
        /// startIndex + 3 entries. The return value is the number of slots written.
        /// </summary>
        internal override int GetComponents(double[] colorComponents, int startIndex)
        {
            // Example: red 255 gives 1.0 and 128 gives about 0.502.
            colorComponents[startIndex] = (red / 255d);
            colorComponents[startIndex + 1] = (green / 255d);
            colorComponents[startIndex + 2] = (blue / 255d);
            return 3;
        }

        /// <summary>
        /// Gets AliceBlue color.
        /// </summary>
        public static PdfRgbColor AliceBlue
        {
            // Each named-color getter builds a new instance on every call, so changing a returned
            // color never alters later results.
            get
            {
                return new PdfRgbColor(240, 248, 255);
            }
        }

        /// <summary>
        /// Gets AntiqueWhite color.
        /// </summary>
        public static PdfRgbColor AntiqueWhite
        {
            get
            {
                return new PdfRgbColor(250, 235, 215);
            }
        }

        /// <summary>
        /// Gets Aqua color.
        /// </summary>
        public static PdfRgbColor Aqua
        {
            get
            {
                // Aqua and Cyan have the same channels, so they compare equal and hash alike.
                return new PdfRgbColor(0, 255, 255);
            }
        }

        /// <summary>
        /// Gets Aquamarine color.
        /// </summary>
        public static PdfRgbColor Aquamarine
        {
            get
            {
                return new PdfRgbColor(127, 255, 212);
            }
        }

        /// <summary>
        /// Gets Azure color.
        /// </summary>
        public static PdfRgbColor Azure
        {
            get
            {
                return new PdfRgbColor(240, 255, 255);
            }
        }

        /// <summary>
        /// Gets Beige color.
        /// </summary>
        public static PdfRgbColor Beige
        {
            get
            {
                return new PdfRgbColor(245, 245, 220);
            }
        }

        /// <summary>
        /// Gets Bisque color.
        /// </summary>
        public static PdfRgbColor Bisque
        {
            get
            {
                return new PdfRgbColor(255, 228, 196);
            }
        }

        /// <summary>
        /// Gets Black color.
        /// </summary>
        public static PdfRgbColor Black
        {
            get
            {
                return new PdfRgbColor(0, 0, 0);
            }
        }

        /// <summary>
        /// Gets BlanchedAlmond color.
        /// </summary>
        public static PdfRgbColor BlanchedAlmond
        {
            get
            {
                return new PdfRgbColor(255, 235, 205);
            }
        }

        /// <summary>
        /// Gets Blue color.
        /// </summary>
        public static PdfRgbColor Blue
        {
            get
            {
                return new PdfRgbColor(0, 0, 255);
            }
        }

        /// <summary>
        /// Gets BlueViolet color.
        /// </summary>
        public static PdfRgbColor BlueViolet
        {
            get
            {
                return new PdfRgbColor(138, 43, 226);
            }
        }

        /// <summary>
        /// Gets Brown color.
        /// </summary>
        public static PdfRgbColor Brown
        {
            get
            {
                return new PdfRgbColor(165, 42, 42);
            }
        }

        /// <summary>
        /// Gets BurlyWood color.
        /// </summary>
        public static PdfRgbColor BurlyWood
        {
            get
            {
                return new PdfRgbColor(222, 184, 135);
            }
        }

        /// <summary>
        /// Gets CadetBlue color.
        /// </summary>
        public static PdfRgbColor CadetBlue
        {
            get
            {
                return new PdfRgbColor(95, 158, 160);
            }
        }

        /// <summary>
        /// Gets Chartreuse color.
        /// </summary>
        public static PdfRgbColor Chartreuse
        {
            get
            {
                return new PdfRgbColor(127, 255, 0);
            }
        }

        /// <summary>
        /// Gets Chocolate color.
        /// </summary>
        public static PdfRgbColor Chocolate
        {
            get
            {
                return new PdfRgbColor(210, 105, 30);
            }
        }

        /// <summary>
        /// Gets Coral color.
        /// </summary>
        public static PdfRgbColor Coral
        {
            get
            {
                return new PdfRgbColor(255, 127, 80);
            }
        }

        /// <summary>
        /// Gets CornflowerBlue color.
        /// </summary>
        public static PdfRgbColor CornflowerBlue
        {
            get
            {
                return new PdfRgbColor(100, 149, 237);
            }
        }

        /// <summary>
        /// Gets Cornsilk color.
        /// </summary>
        public static PdfRgbColor Cornsilk
        {
            get
            {
                return new PdfRgbColor(255, 248, 220);
            }
        }

        /// <summary>
        /// Gets Crimson color.
        /// </summary>
        public static PdfRgbColor Crimson
        {
            get
            {
                return new PdfRgbColor(220, 20, 60);
            }
        }

        /// <summary>
        /// Gets Cyan color.
        /// </summary>
        public static PdfRgbColor Cyan
        {
            get
            {
                return new PdfRgbColor(0, 255, 255);
            }
        }

        /// <summary>
        /// Gets DarkBlue color.
        /// </summary>
        public static PdfRgbColor DarkBlue
        {
            get
            {
                return new PdfRgbColor(0, 0, 139);
            }
        }

        /// <summary>
        /// Gets DarkCyan color.
        /// </summary>
        public static PdfRgbColor DarkCyan
        {
            get
            {
                return new PdfRgbColor(0, 139, 139);
            }
        }

        /// <summary>
        /// Gets  DarkGoldenrod color.
        /// </summary>
        public static PdfRgbColor DarkGoldenrod
        {
            get
            {
                return new PdfRgbColor(184, 134, 11);
            }
        }

        /// <summary>
        /// Gets DarkGray color.
        /// </summary>
        public static PdfRgbColor DarkGray
        {
            get
            {
                // DarkGray (169) is lighter than Gray (128).
                return new PdfRgbColor(169, 169, 169);
            }
        }

        /// <summary>
        /// Gets DarkGreen color.
        /// </summary>
        public static PdfRgbColor DarkGreen
        {
            get
            {
                return new PdfRgbColor(0, 100, 0);
            }
        }

        /// <summary>
        /// Gets DarkKhaki color.
        /// </summary>
        public static PdfRgbColor DarkKhaki
        {
            get
            {
                return new PdfRgbColor(189, 183, 107);
            }
        }

        /// <summary>
        /// Gets DarkMagenta color.
        /// </summary>
        public static PdfRgbColor DarkMagenta
        {
            get
            {
                return new PdfRgbColor(139, 0, 139);
            }
        }

        /// <summary>
        /// Gets DarkOliveGreen color.
        /// </summary>
        public static PdfRgbColor DarkOliveGreen
        {
            get
            {
                return new PdfRgbColor(85, 107, 47);
            }
        }

        /// <summary>
        /// Gets DarkOrange color.
        /// </summary>
        public static PdfRgbColor DarkOrange
        {
            get
            {
                return new PdfRgbColor(255, 140, 0);
            }
        }

        /// <summary>
        /// Gets DarkOrchid color.
        /// </summary>
        public static PdfRgbColor DarkOrchid
        {
            get
            {
                return new PdfRgbColor(153, 50, 204);
            }
        }

        /// <summary>
        /// Gets DarkRed color.
        /// </summary>
        public static PdfRgbColor DarkRed
        {
            get
            {
                return new PdfRgbColor(139, 0, 0);
            }
        }

        /// <summary>
        /// Gets DarkSalmon color.
        /// </summary>
        public static PdfRgbColor DarkSalmon
        {
            get
            {
                return new PdfRgbColor(233, 150, 122);
            }
        }

        /// <summary>
        /// Gets DarkSeaGreen color.
        /// </summary>
        public static PdfRgbColor DarkSeaGreen
        {
            get
            {
                return new PdfRgbColor(143, 188, 139);
            }
        }

        /// <summary>
        /// Gets DarkSlateBlue color.
        /// </summary>
        public static PdfRgbColor DarkSlateBlue
        {
            get
            {
                return new PdfRgbColor(72, 61, 139);
            }
        }

        /// <summary>
        /// Gets DarkSlateGray color.
        /// </summary>
        public static PdfRgbColor DarkSlateGray
        {
            get
            {
                return new PdfRgbColor(47, 79, 79);
            }
        }

        /// <summary>
        /// Gets DarkTurquoise color.
        /// </summary>
        public static PdfRgbColor DarkTurquoise
        {
            get
            {
                return new PdfRgbColor(0, 206, 209);
            }
        }

        /// <summary>
        /// Gets DarkViolet color.
        /// </summary>
        public static PdfRgbColor DarkViolet
        {
            get
            {
                return new PdfRgbColor(148, 0, 211);
            }
        }

        /// <summary>
        /// Gets DeepPink color.
        /// </summary>
        public static PdfRgbColor DeepPink
        {
            get
            {
                return new PdfRgbColor(255, 20, 147);
            }
        }

        /// <summary>
        /// Gets DeepSkyBlue color.
        /// </summary>
        public static PdfRgbColor DeepSkyBlue
        {
            get
            {
                return new PdfRgbColor(0, 191, 255);
            }
        }

        /// <summary>
        /// Gets DimGray color.
        /// </summary>
        public static PdfRgbColor DimGray
        {
            get
            {
                return new PdfRgbColor(105, 105, 105);
            }
        }

        /// <summary>
        /// Gets DodgerBlue color.
        /// </summary>
        public static PdfRgbColor DodgerBlue
        {
            get
            {
                return new PdfRgbColor(30, 144, 255);
            }
        }

        /// <summary>
        /// Gets Firebrick color.
        /// </summary>
        public static PdfRgbColor Firebrick
        {
            get
            {
                return new PdfRgbColor(178, 34, 34);
            }
        }

        /// <summary>
        /// Gets FloralWhite color.
        /// </summary>
        public static PdfRgbColor FloralWhite
        {
            get
            {
                return new PdfRgbColor(255, 250, 240);
            }
        }

        /// <summary>
        /// Gets ForestGreen color.
        /// </summary>
        public static PdfRgbColor ForestGreen
        {
            get
            {
                return new PdfRgbColor(34, 139, 34);
            }
        }

        /// <summary>
        /// Gets Magenta/Fuchsia color.
        /// </summary>
        public static PdfRgbColor Fuchsia
        {
            get
            {
                // Fuchsia and Magenta have the same channels, so they compare equal.
                return new PdfRgbColor(255, 0, 255);
            }
        }

        /// <summary>
        /// Gets Gainsboro color.
        /// </summary>
        public static PdfRgbColor Gainsboro
        {
            get
            {
                return new PdfRgbColor(220, 220, 220);
            }
        }

        /// <summary>
        /// Gets GhostWhite color.
        /// </summary>
        public static PdfRgbColor GhostWhite
        {
            get
            {
                return new PdfRgbColor(248, 248, 255);
            }
        }

        /// <summary>
        /// Gets Gold color.
        /// </summary>
        public static PdfRgbColor Gold
        {
            get
            {
                return new PdfRgbColor(255, 215, 0);
            }
        }

        /// <summary>
        /// Gets Goldenrod color.
        /// </summary>
        public static PdfRgbColor Goldenrod
        {
            get
            {
                return new PdfRgbColor(218, 165, 32);
            }
        }

        /// <summary>
        /// Gets Gray color.
        /// </summary>
        public static PdfRgbColor Gray
        {
            get
            {
                return new PdfRgbColor(128, 128, 128);
            }
        }

        /// <summary>
        /// Gets Green color.
        /// </summary>
        public static PdfRgbColor Green
        {
            get
            {
                return new PdfRgbColor(0, 128, 0);
            }
        }

        /// <summary>
        /// Gets GreenYellow color.
        /// </summary>
        public static PdfRgbColor GreenYellow
        {
            get
            {
                return new PdfRgbColor(173, 255, 47);
            }
        }

        /// <summary>
        /// Gets Honeydew color.
        /// </summary>
        public static PdfRgbColor Honeydew
        {
            get
            {
                return new PdfRgbColor(240, 255, 240);
            }
        }

        /// <summary>
        /// Gets HotPink color.
        /// </summary>
        public static PdfRgbColor HotPink
        {
            get
            {
                return new PdfRgbColor(255, 105, 180);
            }
        }

        /// <summary>
        /// Gets IndianRed color.
        /// </summary>
        public static PdfRgbColor IndianRed
        {
            get
            {
                return new PdfRgbColor(205, 92, 92);
            }
        }

        /// <summary>
        /// Gets Indigo color.
        /// </summary>
        public static PdfRgbColor Indigo
        {
            get
            {
                return new PdfRgbColor(75, 0, 130);
            }
        }

        /// <summary>
        /// Gets Ivory color.
        /// </summary>
        public static PdfRgbColor Ivory
        {
            get
            {
                return new PdfRgbColor(255, 255, 240);
            }
        }

        /// <summary>
        /// Gets Khaki color.
        /// </summary>
        public static PdfRgbColor Khaki
        {
            get
            {
                return new PdfRgbColor(240, 230, 140);
            }
        }

        /// <summary>
        /// Gets Lavender color.
        /// </summary>
        public static PdfRgbColor Lavender
        {
            get
            {
                return new PdfRgbColor(230, 230, 250);
            }
        }

        /// <summary>
        /// Gets LavenderBlush color.
        /// </summary>
        public static PdfRgbColor LavenderBlush
        {
            get
            {
                return new PdfRgbColor(255, 240, 245);
            }
        }

        /// <summary>
        /// Gets LawnGreen color.
        /// </summary>
        public static PdfRgbColor LawnGreen
        {
            get
            {
                return new PdfRgbColor(124, 252, 0);
            }
        }

        /// <summary>
        /// Gets LemonChiffon color.
        /// </summary>
        public static PdfRgbColor LemonChiffon
        {
            get
            {
                return new PdfRgbColor(255, 250, 205);
            }
        }

        /// <summary>
        /// Gets LightBlue color.
        /// </summary>
        public static PdfRgbColor LightBlue
        {
            get
            {
                return new PdfRgbColor(173, 216, 230);
            }
        }

        /// <summary>
        /// Gets LightCoral color.
        /// </summary>
        public static PdfRgbColor LightCoral
        {
            get
            {
                return new PdfRgbColor(240, 128, 128);
            }
        }

        /// <summary>
        /// Gets LightCyan color.
        /// </summary>
        public static PdfRgbColor LightCyan
        {
            get
            {
                return new PdfRgbColor(224, 255, 255);
            }
        }

        /// <summary>
        /// Gets LightGoldenrodYellow color.
        /// </summary>
        public static PdfRgbColor LightGoldenrodYellow
        {
            get
            {
                return new PdfRgbColor(250, 250, 210);
            }
        }

        /// <summary>
        /// Gets LightGreen color.
        /// </summary>
        public static PdfRgbColor LightGreen
        {
            get
            {
                return new PdfRgbColor(144, 238, 144);
            }
        }

        /// <summary>
        /// Gets LightGray color.
        /// </summary>
        public static PdfRgbColor LightGray
        {
            get
            {
                return new PdfRgbColor(211, 211, 211);
            }
        }

        /// <summary>
        /// Gets LightPink color.
        /// </summary>
        public static PdfRgbColor LightPink
        {
            get
            {
                return new PdfRgbColor(255, 182, 193);
            }
        }

        /// <summary>
        /// Gets LightSalmon color.
        /// </summary>
        public static PdfRgbColor LightSalmon
        {
            get
            {
                return new PdfRgbColor(255, 160, 122);
            }
        }

        /// <summary>
        /// Gets LightSeaGreen color.
        /// </summary>
        public static PdfRgbColor LightSeaGreen
        {
            get
            {
                return new PdfRgbColor(32, 178, 170);
            }
        }

        /// <summary>
        /// Gets LightSkyBlue color.
        /// </summary>
        public static PdfRgbColor LightSkyBlue
        {
            get
            {
                return new PdfRgbColor(135, 206, 250);
            }
        }

        /// <summary>
        /// Gets LightSlateGray color.
        /// </summary>
        public static PdfRgbColor LightSlateGray
        {
            get
            {
                return new PdfRgbColor(119, 136, 153);
            }
        }

        /// <summary>
        /// Gets LightSteelBlue color.
        /// </summary>
        public static PdfRgbColor LightSteelBlue
        {
            get
            {
                return new PdfRgbColor(176, 196, 222);
            }
        }

        /// <summary>
        /// Gets LightYellow color.
        /// </summary>
        public static PdfRgbColor LightYellow
        {
            get
            {
                return new PdfRgbColor(255, 255, 224);
            }
        }

        /// <summary>
        /// Gets Lime color.
        /// </summary>
        public static PdfRgbColor Lime
        {
            get
            {
                return new PdfRgbColor(0, 255, 0);
            }
        }

        /// <summary>
        /// Gets LimeGreen color.
        /// </summary>
        public static PdfRgbColor LimeGreen
        {
            get
            {
                return new PdfRgbColor(50, 205, 50);
            }
        }

        /// <summary>
        /// Gets Linen color.
        /// </summary>
        public static PdfRgbColor Linen
        {
            get
            {
                return new PdfRgbColor(250, 240, 230);
            }
        }

        /// <summary>
        /// Gets Magenta color.
        /// </summary>
        public static PdfRgbColor Magenta
        {
            get
            {
                return new PdfRgbColor(255, 0, 255);
            }
        }

        /// <summary>
        /// Gets Maroon color.
        /// </summary>
        public static PdfRgbColor Maroon
        {
            get
            {
                return new PdfRgbColor(128, 0, 0);
            }
        }

        /// <summary>
        /// Gets MediumAquamarine color.
        /// </summary>
        public static PdfRgbColor MediumAquamarine
        {
            get
            {
                return new PdfRgbColor(102, 205, 170);
            }
        }

        /// <summary>
        /// Gets MediumBlue color.
        /// </summary>
        public static PdfRgbColor MediumBlue
        {
            get
            {
                return new PdfRgbColor(0, 0, 205);
            }
        }

        /// <summary>
        /// Gets MediumOrchid color.
        /// </summary>
        public static PdfRgbColor MediumOrchid
        {
            get
            {
                return new PdfRgbColor(186, 85, 211);
            }
        }

        /// <summary>
        /// Gets MediumPurple color.
        /// </summary>
        public static PdfRgbColor MediumPurple
        {
            get
            {
                return new PdfRgbColor(147, 112, 219);
            }
        }

        /// <summary>
        /// Gets MediumSeaGreen color.
        /// </summary>
        public static PdfRgbColor MediumSeaGreen
        {
            get
            {
                return new PdfRgbColor(60, 179, 113);
            }
        }

        /// <summary>
        /// Gets MediumSlateBlue color.
        /// </summary>
        public static PdfRgbColor MediumSlateBlue
        {
            get
            {
                return new PdfRgbColor(123, 104, 238);
            }
        }

        /// <summary>
        /// Gets MediumSpringGreen color.
        /// </summary>
        public static PdfRgbColor MediumSpringGreen
        {
            get
            {
                return new PdfRgbColor(0, 250, 154);
            }
        }

        /// <summary>
        /// Gets MediumTurquoise color.
        /// </summary>
        public static PdfRgbColor MediumTurquoise
        {
            get
            {
                return new PdfRgbColor(72, 209, 204);
            }
        }

        /// <summary>
        /// Gets MediumVioletRed color.
        /// </summary>
        public static PdfRgbColor MediumVioletRed
        {
            get
            {
                return new PdfRgbColor(199, 21, 133);
            }
        }

        /// <summary>
        /// Gets MidnightBlue color.
        /// </summary>
        public static PdfRgbColor MidnightBlue
        {
            get
            {
                return new PdfRgbColor(25, 25, 112);
            }
        }

        /// <summary>
        /// Gets MintCream color.
        /// </summary>
        public static PdfRgbColor MintCream
        {
            get
            {
                return new PdfRgbColor(245, 255, 250);
            }
        }

        /// <summary>
        /// Gets MistyRose color.
        /// </summary>
        public static PdfRgbColor MistyRose
        {
            get
            {
                return new PdfRgbColor(255, 228, 225);
            }
        }

        /// <summary>
        /// Gets Moccasin color.
        /// </summary>
        public static PdfRgbColor Moccasin
        {
            get
            {
                return new PdfRgbColor(255, 228, 181);
            }
        }

        /// <summary>
        /// Gets NavajoWhite color.
        /// </summary>
        public static PdfRgbColor NavajoWhite
        {
            get
            {
                return new PdfRgbColor(255, 222, 173);
            }
        }

        /// <summary>
        /// Gets Navy color.
        /// </summary>
        public static PdfRgbColor Navy
        {
            get
            {
                return new PdfRgbColor(0, 0, 128);
            }
        }

        /// <summary>
        /// Gets OldLace color.
        /// </summary>
        public static PdfRgbColor OldLace
        {
            get
            {
                return new PdfRgbColor(253, 245, 230);
            }
        }

        /// <summary>
        /// Gets Olive color.
        /// </summary>
        public static PdfRgbColor Olive
        {
            get
            {
                return new PdfRgbColor(128, 128, 0);
            }
        }

        /// <summary>
        /// Gets OliveDrab color.
        /// </summary>
        public static PdfRgbColor OliveDrab
        {
            get
            {
                return new PdfRgbColor(107, 142, 35);
            }
        }

        /// <summary>
        /// Gets Orange color.
        /// </summary>
        public static PdfRgbColor Orange
        {
            get
            {
                return new PdfRgbColor(255, 165, 0);
            }
        }

        /// <summary>
        /// Gets OrangeRed color.
        /// </summary>
        public static PdfRgbColor OrangeRed
        {
            get
            {
                return new PdfRgbColor(255, 69, 0);
            }
        }

        /// <summary>
        /// Gets Orchid color.
        /// </summary>
        public static PdfRgbColor Orchid
        {
            get
            {
                return new PdfRgbColor(218, 112, 214);
            }
        }

        /// <summary>
        /// Gets PaleGoldenrod color.
        /// </summary>
        public static PdfRgbColor PaleGoldenrod
        {
            get
            {
                return new PdfRgbColor(238, 232, 170);
            }
        }

        /// <summary>
        /// Gets PaleGreen color.
        /// </summary>
        public static PdfRgbColor PaleGreen
        {
            get
            {
                return new PdfRgbColor(152, 251, 152);
            }
        }

        /// <summary>
        /// Gets PaleTurquoise color.
        /// </summary>
        public static PdfRgbColor PaleTurquoise
        {
            get
            {
                return new PdfRgbColor(175, 238, 238);
            }
        }

        /// <summary>
        /// Gets PaleVioletRed color.
        /// </summary>
        public static PdfRgbColor PaleVioletRed
        {
            get
            {
                return new PdfRgbColor(219, 112, 147);
            }
        }

        /// <summary>
        /// Gets PapayaWhip color.
        /// </summary>
        public static PdfRgbColor PapayaWhip
        {
            get
            {
                return new PdfRgbColor(255, 239, 213);
            }
        }

        /// <summary>
        /// Gets PeachPuff color.
        /// </summary>
        public static PdfRgbColor PeachPuff
        {
            get
            {
                return new PdfRgbColor(255, 218, 185);
            }
        }

        /// <summary>
        /// Gets Peru color.
        /// </summary>
        public static PdfRgbColor Peru
        {
            get
            {
                return new PdfRgbColor(205, 133, 63);
            }
        }

        /// <summary>
        /// Gets Pink color.
        /// </summary>
        public static PdfRgbColor Pink
        {
            get
            {
                return new PdfRgbColor(255, 192, 203);
            }
        }

        /// <summary>
        /// Gets Plum color.
        /// </summary>
        public static PdfRgbColor Plum
        {
            get
            {
                return new PdfRgbColor(221, 160, 221);
            }
        }

        /// <summary>
        /// Gets PowderBlue color.
        /// </summary>
        public static PdfRgbColor PowderBlue
        {
            get
            {
                return new PdfRgbColor(176, 224, 230);
            }
        }

        /// <summary>
        /// Gets Purple color.
        /// </summary>
        public static PdfRgbColor Purple
        {
            get
            {
                return new PdfRgbColor(128, 0, 128);
            }
        }

        /// <summary>
        /// Gets Red color.
        /// </summary>
        public static PdfRgbColor Red
        {
            get
            {
                return new PdfRgbColor(255, 0, 0);
            }
        }

        /// <summary>
        /// Gets RosyBrown color.
        /// </summary>
        public static PdfRgbColor RosyBrown
        {
            get
            {
                return new PdfRgbColor(188, 143, 143);
            }
        }

        /// <summary>
        /// Gets RoyalBlue color.
        /// </summary>
        public static PdfRgbColor RoyalBlue
        {
            get
            {
                return new PdfRgbColor(65, 105, 225);
            }
        }

        /// <summary>
        /// Gets SaddleBrown color.
        /// </summary>
        public static PdfRgbColor SaddleBrown
        {
            get
            {
                return new PdfRgbColor(139, 69, 19);
            }
        }

        /// <summary>
        /// Gets Salmon color.
        /// </summary>
        public static PdfRgbColor Salmon
        {
            get
            {
                return new PdfRgbColor(250, 128, 114);
            }
        }

        /// <summary>
        /// Gets SandyBrown color.
        /// </summary>
        public static PdfRgbColor SandyBrown
        {
            get
            {
                return new PdfRgbColor(244, 164, 96);
            }
        }

        /// <summary>
        /// Gets SeaGreen color.
        /// </summary>
        public static PdfRgbColor SeaGreen
        {
            get
            {
                return new PdfRgbColor(46, 139, 87);
            }
        }

        /// <summary>
        /// Gets SeaShell color.
        /// </summary>
        public static PdfRgbColor SeaShell
        {
            get
            {
                return new PdfRgbColor(255, 245, 238);
            }
        }

        /// <summary>
        /// Gets Sienna color.
        /// </summary>
        public static PdfRgbColor Sienna
        {
            get
            {
                return new PdfRgbColor(160, 82, 45);
            }
        }

        /// <summary>
        /// Gets Silver color.
        /// </summary>
        public static PdfRgbColor Silver
        {
            get
            {
                return new PdfRgbColor(192, 192, 192);
            }
        }

        /// <summary>
        /// Gets SkyBlue color.
        /// </summary>
        public static PdfRgbColor SkyBlue
        {
            get
            {
                return new PdfRgbColor(135, 206, 235);
            }
        }

        /// <summary>
        /// Gets SlateBlue color.
        /// </summary>
        public static PdfRgbColor SlateBlue
        {
            get
            {
                return new PdfRgbColor(106, 90, 205);
            }
        }

        /// <summary>
        /// Gets SlateGray color.
        /// </summary>
        public static PdfRgbColor SlateGray
        {
            get
            {
                return new PdfRgbColor(112, 128, 144);
            }
        }

        /// <summary>
        /// Gets Snow color.
        /// </summary>
        public static PdfRgbColor Snow
        {
            get
            {
                return new PdfRgbColor(255, 250, 250);
            }
        }

        /// <summary>
        /// Gets SpringGreen color.
        /// </summary>
        public static PdfRgbColor SpringGreen
        {
            get
            {
                return new PdfRgbColor(0, 255, 127);
            }
        }

        /// <summary>
        /// Gets SteelBlue color.
        /// </summary>
        public static PdfRgbColor SteelBlue
        {
            get
            {
                return new PdfRgbColor(70, 130, 180);
            }
        }

        /// <summary>
        /// Gets Tan color.
        /// </summary>
        public static PdfRgbColor Tan
        {
            get
            {
                return new PdfRgbColor(210, 180, 140);
            }
        }

        /// <summary>
        /// Gets Teal color.
        /// </summary>
        public static PdfRgbColor Teal
        {
            get
            {
                return new PdfRgbColor(0, 128, 128);
            }
        }

        /// <summary>
        /// Gets Thistle color.
        /// </summary>
        public static PdfRgbColor Thistle
        {
            get
            {
                return new PdfRgbColor(216, 191, 216);
            }
        }

        /// <summary>
        /// Gets Tomato color.
        /// </summary>
        public static PdfRgbColor Tomato
        {
            get
            {
                return new PdfRgbColor(255, 99, 71);
            }
        }

        /// <summary>
        /// Gets Turquoise color.
        /// </summary>
        public static PdfRgbColor Turquoise
        {
            get
            {
                return new PdfRgbColor(64, 224, 208);
            }
        }

        /// <summary>
        /// Gets Violet color.
        /// </summary>
        public static PdfRgbColor Violet
        {
            get
            {
                return new PdfRgbColor(238, 130, 238);
            }
        }

        /// <summary>
        /// Gets Wheat color.
        /// </summary>
        public static PdfRgbColor Wheat
        {
            get
            {
                return new PdfRgbColor(245, 222, 179);
            }
        }

        /// <summary>
        /// Gets White color.
        /// </summary>
        public static PdfRgbColor White
        {
            get
            {
                return new PdfRgbColor(255, 255, 255);
            }
        }

        /// <summary>
        /// Gets WhiteSmoke color.
        /// </summary>
        public static PdfRgbColor WhiteSmoke
        {
            get
            {
                return new PdfRgbColor(245, 245, 245);
            }
        }

        /// <summary>
        /// Gets Yellow color.
        /// </summary>
        public static PdfRgbColor Yellow
        {
            get
            {
                return new PdfRgbColor(255, 255, 0);
            }
        }

        /// <summary>
        /// Gets YellowGreen color.
        /// </summary>
        public static PdfRgbColor YellowGreen
        {
            get
            {
                return new PdfRgbColor(154, 205, 50);
            }
        }

    }
}
