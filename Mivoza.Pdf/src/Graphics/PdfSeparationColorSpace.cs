/*
 * Models a Separation color space stored as a four-element COS array: family name, colorant name,
 * alternate space and tint function, at indices 0 to 3. A color's single tint goes through the
 * tint function to get components in the alternate space. That space then does the RGB conversion
 * or ResolveMemory. The property setters write each new value back into the matching array slot,
 * so the array stays in step with the fields. The setters that change the conversion also clear
 * the RGB cache.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    public class PdfSeparationColorSpace : PdfColorSpace
    {

        private PdfFunctions.PdfFunction tintTransform;
        private PdfColorSpace alternateColorSpace;
        /// <summary>
        /// Maps a tint value to its computed RGB bytes so the tint function is evaluated once per
        /// distinct tint, until the tint function or the alternate space is replaced.
        /// </summary>
        private Dictionary<double, byte[]> convertedColorCache;

        internal PdfSeparationColorSpace(Core.Cos.PdfCosArray data)
            : base(data)
        {
            // Index 2 holds the alternate space and index 3 the tint function; if index 3 is not a
            // dictionary, tintTransform stays null.
            Core.Cos.PdfCosObject alternateObject = Content.GetElement(2);
            alternateColorSpace = CreateFromCosColorSpace(alternateObject);

            Core.Cos.PdfCosDictionary funcDict = Content[3] as Core.Cos.PdfCosDictionary;
            if (funcDict != null)
            {
                tintTransform = PdfFunctions.PdfFunction.CreateFromCosFunction(funcDict);
            }

            type = PdfColorSpaceType.Separation;
            strokeOperator = "SCN";
            fillOperator = "scn";
            convertedColorCache = new Dictionary<double, byte[]>();
        }

        public PdfSeparationColorSpace()
            : base(new Core.Cos.PdfCosArray())
        {
            Content.Add(Core.PdfNames.Separation);
            Content.Add(Core.PdfNames.All);

            // The default alternate is CMYK. The PostScript function {dup dup dup} turns one tint
            // t into t t t t, the four components that space expects, and Range gives 0..1 for
            // each of them.
            alternateColorSpace = new PdfCmykColorSpace();
            Content.Add(alternateColorSpace.ViewAssistant);

            tintTransform = new PdfFunctions.PdfPostScriptFunction();
            tintTransform.Domain = new double[] { 0, 1 };
            tintTransform.Range = new double[] { 0, 1, 0, 1, 0, 1, 0, 1 };
            ((tintTransform as PdfFunctions.PdfPostScriptFunction)).PostScript = System.Text.Encoding.ASCII.GetBytes("{dup dup dup}");

            Content.Add(tintTransform.FunctionDictionary);

            type = PdfColorSpaceType.Separation;
            strokeOperator = "SCN";
            fillOperator = "scn";
            convertedColorCache = new Dictionary<double, byte[]>();
        }

        internal Core.Cos.PdfCosArray Content
        {
            get
            {
                return ViewAssistant as Core.Cos.PdfCosArray;
            }
        }

        public PdfFunctions.PdfFunction TintTransform
        {
            get
            {
                return tintTransform;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("TintTransform", "TintTransform cannot be null");
                }

                tintTransform = value;
                // Cached RGB bytes came from the old function, so they must be dropped.
                convertedColorCache.Clear();
                Content[3] = tintTransform.FunctionDictionary;
            }
        }

        /// <summary>
        /// Gets or sets the name of the colorant that this separation color space is to colorant.
        /// </summary>
        public string Colorant
        {
            get
            {
                // The stored name keeps its leading slash, which Substring(1) removes before
                // unescaping.
                return NetStandard.PdfSyntaxHelper.UnescapeName(Content.GetElementAsString(1).Substring(1));
            }

            set
            {
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentNullException("Colorant", "Colorant cannot be null or empty.");
                }

                Content[1] = new Core.Cos.PdfCosName("/" + NetStandard.PdfSyntaxHelper.EscapeName(value));
            }
        }

        public PdfColorSpace AlternateColorSpace
        {
            get
            {
                return alternateColorSpace;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("AlternateColorSpace", "AlternateColorSpace cannot be null");
                }

                alternateColorSpace = value;
                // Cached bytes were converted through the old alternate space and would now be
                // stale.
                convertedColorCache.Clear();
                Content[2] = alternateColorSpace.ViewAssistant;
            }
        }

        public override int ColorComponentCount
        {
            get
            {
                return 1;
            }
        }

        internal override PdfColorSpaceType RemoveConfig
        {
            get
            {
                // Reports the alternate space's value rather than a Separation value.
                return alternateColorSpace.RemoveConfig;
            }
        }

        #region " IPdfColorSpace Members "

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            byte[] saveRgbValue;

            // The cache is keyed by the tint at color[colorOffset].
            if (convertedColorCache.ContainsKey(color[colorOffset]))
            {
                // A hit copies the three stored bytes and skips the tint function entirely. The
                // key is the exact double, so 0.5 and 0.5000001 are cached separately.
                saveRgbValue = convertedColorCache[color[colorOffset]];
                rgb[rgbOffset] = saveRgbValue[0];
                rgb[rgbOffset + 1] = saveRgbValue[1];
                rgb[rgbOffset + 2] = saveRgbValue[2];
                return;
            }

            byte[] saveRgb = new byte[3];

            double[] alternateColor = tintTransform.Calculate(new double[] { color[colorOffset] });
            alternateColorSpace.ConvertToRgb(alternateColor, 0, rgb, rgbOffset);

            // The alternate space writes into the caller's buffer, so the bytes are copied into a
            // fresh array before caching. Storing rgb itself would let later writes change the
            // cached value.
            saveRgb[0] = rgb[rgbOffset];
            saveRgb[1] = rgb[rgbOffset + 1];
            saveRgb[2] = rgb[rgbOffset + 2];

            convertedColorCache[color[colorOffset]] = saveRgb;
        }

        internal override void ResolveMemory(double[] variableToken, int rootSession, double[] userDataLength, int propStoreMap)
        {
            // The tint is mapped through the function first, and the alternate space then reads
            // the result starting at index 0.
            double[] destKeyId = tintTransform.Calculate(new double[] { variableToken[rootSession] });
            alternateColorSpace.ResolveMemory(destKeyId, 0, userDataLength, propStoreMap);
        }

        internal override PdfColor CreateColor(double[] variableToken)
        {
            // Only the first element is read, and the Tint setter clamps it to 0..1.
            return new PdfSeparationColor(this) { Tint = variableToken[0] };
        }

        #endregion
    }
}
