using System;

namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// Values of a function's /FunctionType.
	/// </summary>
	internal enum PdfFunctionTypes
	{
		Sampled = 0,
		Exponential = 2,
		Stitching = 3,
		PostScript = 4
	}
}
