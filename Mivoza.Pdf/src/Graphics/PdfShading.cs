namespace Mivoza.Pdf.Graphics
{
    using System;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;

    /// <summary>
    /// Represents the base class for all PDF shading.
    /// </summary>
    public class PdfShading
    {
        private PdfCosDictionary _shadingDictionary;
        private PdfColorSpace _colorSpace;

        internal PdfShading()
        {
            // The default shading gets a fresh dictionary and an RGB color space; going through
            // the ColorSpace setter also writes the ColorSpace entry into the dictionary.
            _shadingDictionary = new PdfCosDictionaryContainer();
            ColorSpace = new PdfRgbColorSpace();
        }

        internal PdfShading(PdfCosDictionary shadingDictionary)
        {
            _shadingDictionary = shadingDictionary;

            // A loaded dictionary may lack a ColorSpace entry, and then _colorSpace stays null, so
            // the getter can return null even though the setter never accepts null.
            PdfCosObject colorSpaceObject = shadingDictionary[PdfNames.ColorSpace];
            if (colorSpaceObject != null)
            {
                _colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaceObject);
            }
        }

        internal PdfCosDictionary ShadingDictionary
        {
            get 
            {
                return _shadingDictionary;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="PdfColorSpace"/> that shading uses. Color space cannot take the Pattern space.
        /// Throws <see cref="ArgumentOutOfRangeException"/> when trying to set the ColorSpace to <see cref="PdfPatternColorSpace"/>.
        /// Null values are not allowed to set to ColorSpace. ArgumentNullException is thrown if the value is null.
        /// </summary>
        /// <exception cref="T:ArgumentOutOfRangeException"/>
        /// <exception cref="T:ArgumentNullException"/>
        public PdfColorSpace ColorSpace
        {
            get
            {
                return _colorSpace;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ColorSpace", "ColorSpace cannot be null.");
                }

                _colorSpace = value;
                // The dictionary entry is replaced along with the field, so the cached color space
                // and the written ColorSpace entry stay in step.
                _shadingDictionary[PdfNames.ColorSpace] = _colorSpace.CosObject;
            }
        }

        /// <summary>
        /// Gets or sets a flag specifying whether to apply anti-aliasing (smoothing) to the shading to improve 
        /// the rendering of its edges (used for shading dictionary only). The default value is false.
        /// </summary>
        public bool AntiAlias
        {
            get
            {
                // A missing AntiAlias entry reads as false, so an unset flag and an explicit false
                // look the same to callers.
                return _shadingDictionary.GetKeyValueAsBool(PdfNames.AntiAlias, false);
            }

            set
            {
                _shadingDictionary[PdfNames.AntiAlias] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Creates PdfShading instance from PDF Shading Dictionary.
        /// </summary>
        internal static PdfShading CreateFromCosDictionary(PdfCosDictionary shadingDictionary)
        {
            PdfShading result = null;

            // A missing ShadingType reads as 0, and any value other than 1, 2 or 3 yields a plain
            // PdfShading over the same dictionary. A fractional number is truncated by the int
            // cast, so 2.7 gives an axial shading.
            switch ((int)shadingDictionary.GetKeyValueAsNumber(PdfNames.ShadingType, 0))
            {
                case 1: result = new PdfFunctionShading(shadingDictionary); break;
                case 2: result = new PdfAxialShading(shadingDictionary); break;
                case 3: result = new PdfRadialShading(shadingDictionary); break;
                default: result = new PdfShading(shadingDictionary); break;
            }

            return result;
        }

        internal virtual void DisposeSymbol()
        {
        }
    }
}
