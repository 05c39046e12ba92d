/*
 * Turns a number from 3 to 131070 into '0' and '1' symbols, each drawn as a single bar, wide for
 * '0' and narrow for '1'.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	public class PdfPharmacodeBarcode : Pdf1DBarcode
	{
        /// <summary>
        /// Multiplier for a wide bar's width over the narrow width; Initialize sets it to 3.0.
        /// </summary>
        protected double wideToNarrowRatio;

        public PdfPharmacodeBarcode()
		{
		}

		public PdfPharmacodeBarcode(string data)
			: base(data)
		{
		}

		public double WideToNarrowRatio
		{
			get { return wideToNarrowRatio; }
			set { wideToNarrowRatio = value; }
		}

		public double IntercharacterSpaceSize
		{
			get { return intercharacterGapSize; }
			set { intercharacterGapSize = value; }
		}

		protected override void Initialize()
		{
			startSymbol = stopSymbol = Char.MinValue;
            xDimension = 1.44f;
            wideToNarrowRatio = 3.0;
            intercharacterGapSize = 2.8f;
			allowedSymbols = "0123456789";

            symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] {3});
            symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] {1});
		}

        internal override double UnregisterDockingPane(Char symbolChar, double x, double y, double height, double narrowWidth)
        {
            var symbol = symbolTable[symbolChar];
            var offset = x;

            x += left;

            // The '0' entry has width 3 and draws a wide bar, the '1' entry has width 1 and draws
            // a narrow one; barWidthReduction is split across both edges.
            if (symbol.Widths[0] > 1)
            {
                addressMap.FillRectangle(x + barWidthReduction / 2, y, narrowWidth * wideToNarrowRatio - barWidthReduction, height, barColor);
                x += narrowWidth * wideToNarrowRatio;
            }
            else
            {
                addressMap.FillRectangle(x + barWidthReduction / 2, y, narrowWidth - barWidthReduction, height, barColor);
                x += narrowWidth;
            }

            // Returns only the width advanced by this bar, since left and the starting x are taken
            // back out.
            return x - left - offset;
        }

        protected override string GetDataToEncode(string originalData)
		{
			var result = new StringBuilder();
			var value = Int32.Parse(originalData);
			// Trace 4: even, prepend 0, value 1; odd, prepend 1, value 0; result "10". Value 3
			// gives "11", and 131070 gives sixteen 0s.
			while (value != 0)
			{
				if (value%2 == 0)
				{
					result.Insert(0, "0");
					value = (value - 2)/2;
				}
				else
				{
					result.Insert(0, "1");
					value = (value - 1)/2;
				}
			}
			return result.ToString();
		}

		protected internal override bool ValidateData(string rawData)
		{
			var result = base.ValidateData(rawData);
			if (result)
			{
				var value = Int32.Parse(rawData);
                result = value >= 3 && value <= 131070;
			}
			return result;
		}
	}
}
