/*
 * Base for PDF functions, each backed by a COS dictionary that holds all of its entries. Domain
 * and Range are stored as number arrays in that dictionary, and InputCount and FunctionOutputCount
 * are derived from them as pair counts. CreateFromCosFunction picks the subclass from the
 * dictionary's /FunctionType and hands it the same dictionary, so edits made through the object
 * land in that dictionary. Subclasses override Calculate and, where needed, FunctionOutputCount
 * and the color-space hooks.
 */
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Represents base class for all PDF function types.
    /// </summary>
    public abstract class PdfFunction
    {
        /// <summary>
        /// The dictionary that every property reads and writes. PdfFunctionCollection also places
        /// it in its backing array.
        /// </summary>
        protected PdfCosDictionary _cosDictionary;

        /// <summary>
        /// Keeps a reference to the given dictionary, so later property writes go into that same
        /// dictionary.
        /// </summary>
        internal PdfFunction(PdfCosDictionary dictionary)
        {
            this._cosDictionary = dictionary;
        }

        /// <summary>
        /// Starts with an empty container. The shown subclasses then set /FunctionType in it.
        /// </summary>
        public PdfFunction()
        {
            _cosDictionary = new PdfCosDictionaryContainer();
        }

        internal PdfCosDictionary FunctionDictionary
        {
            get
            {
                return _cosDictionary;
            }
            set
            {
                _cosDictionary = value;
            }
        }

        /// <summary>
        /// Half the Domain length, rounded down: [0 1 0 1] gives 2, a three-value array gives 1,
        /// and a missing Domain gives 0.
        /// </summary>
        internal int InputCount
        {
            get
            {
                if (Domain == null)
                {
                    return 0;
                }

                return Domain.Length / 2;
            }
        }

        /// <summary>
        /// Returns zero when Range is absent. PdfExponentialFunction overrides this to fall back on
        /// its coefficients.
        /// </summary>
        internal virtual int FunctionOutputCount
        {
            get
            {
                if (Range == null)
                {
                    return 0;
                }

                return Range.Length / 2;
            }
        }

        /// <summary>
        /// Pairs of input domain numbers in array [domain0.0 domain0.1 domain1.0 domain1.1 ...]
        /// Required field.
        /// </summary>
        public double[] Domain
        {
            get
            {
                double[] domain = null;

                PdfCosArray domainArray = FunctionDictionary[PdfNames.Domain] as PdfCosArray;

                if (domainArray != null)
                {
                    domain = domainArray.ToDoubleArray();
                }

                return domain;
            }

            // Null throws instead of clearing the entry, unlike the Range setter, which stores
            // null for its key.
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException("Domain");
                }

                FunctionDictionary[PdfNames.Domain] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Pairs of output range numbers in array [range0.0 range0.1 range1.0 range1.1 ...]
        /// </summary>
        public double[] Range
        {
            get
            {
                double[] range = null;

                PdfCosArray rangeArray = FunctionDictionary[PdfNames.Range] as PdfCosArray;

                if (rangeArray != null)
                {
                    range = rangeArray.ToDoubleArray();
                }

                return range;
            }

            set
            {
                if (value != null)
                {
                    FunctionDictionary[PdfNames.Range] = new PdfCosArray(value);
                }
                else
                {
                    FunctionDictionary[PdfNames.Range] = null;
                }
            }
        }

        /// <summary>
        /// Reads /FunctionType with -1 as the default when it is missing. A missing or unmatched
        /// type returns null, so callers must check the result.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static PdfFunction CreateFromCosFunction(PdfCosDictionary cosFunction)
        {
            PdfFunction function = null;

            int functiontype = cosFunction.GetKeyValueAsInt("/FunctionType", -1);

            switch (functiontype)
            {
                case (int)PdfFunctionTypes.Sampled:
                    {
                        function = new PdfSampleFunction(cosFunction);
                        break;
                    }

                case (int)PdfFunctionTypes.Exponential:
                    {
                        function = new PdfExponentialFunction(cosFunction);
                        break;
                    }

                case (int)PdfFunctionTypes.Stitching:
                    {
                        function = new PdfStitchingFunction(cosFunction);
                        break;
                    }

                case (int)PdfFunctionTypes.PostScript:
                    {
                        function = new PdfPostScriptFunction(cosFunction);
                        break;
                    }
            }

            return function;
        }

        /// <summary>
        /// Turns the function's output into gray values; functions without samples keep their
        /// output.
        /// </summary>
        internal virtual void ConvertToGray(PdfColorSpace parentColorSpace)
        {
        }

        /// <summary>
        /// Does nothing in the base class; only overriding subclasses act on the color space.
        /// </summary>
        internal virtual void SetIndexedFunctionInput(PdfColorSpace baseColorSpace)
        {}

        /// <summary>
        /// Returns null in the base class; only subclasses that override it produce output values.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual double[] Calculate(double[] input)
        {
            return null;
        }
    }
}
