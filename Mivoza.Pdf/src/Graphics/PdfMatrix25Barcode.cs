/*
 * Fills the Code25 symbol table for digits only, each drawn as five elements of width 1 or 2, with
 * wide elements twice the narrow width and one pattern serving as both start and stop.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
	public class PdfMatrix25Barcode : PdfCode25Barcode
	{
        public PdfMatrix25Barcode()
		{
		}

		public PdfMatrix25Barcode(string data)
			: base(data)
		{
		}

		protected override void Initialize()
		{
			// ConvertFromUtf32(255)[0] is '\xff', the key the start/stop pattern is stored under
			// below; base.Initialize is not called here.
			startSymbol = stopSymbol = Char.ConvertFromUtf32(255)[0];
			allowedSymbols = "0123456789";
			wideToNarrowRatio = 2.0;

            // Every digit pattern has exactly two wide elements out of five, while the start/stop
            // pattern has one.
            symbolTable['0'] = new BarcodeSymbol('0', 0, new byte[] { 1, 1, 2, 2, 1 });
            symbolTable['1'] = new BarcodeSymbol('1', 1, new byte[] { 2, 1, 1, 1, 2 });
            symbolTable['2'] = new BarcodeSymbol('2', 2, new byte[] { 1, 2, 1, 1, 2 });
            symbolTable['3'] = new BarcodeSymbol('3', 3, new byte[] { 2, 2, 1, 1, 1 });
            symbolTable['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 2, 1, 2 });
            symbolTable['5'] = new BarcodeSymbol('5', 5, new byte[] { 2, 1, 2, 1, 1 });
            symbolTable['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 2, 2, 1, 1 });
            symbolTable['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 1, 1, 2, 2 });
            symbolTable['8'] = new BarcodeSymbol('8', 8, new byte[] { 2, 1, 1, 2, 1 });
            symbolTable['9'] = new BarcodeSymbol('9', 9, new byte[] { 1, 2, 1, 2, 1 });
            symbolTable['\xff'] = new BarcodeSymbol('\xff', 0, new byte[] { 2, 1, 1, 1, 1 }); //start, stop symbol
		}
    }
}
