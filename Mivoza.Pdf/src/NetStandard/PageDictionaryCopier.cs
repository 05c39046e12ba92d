using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Copies of page dictionaries for extracted pages.
	/// </summary>
	internal static class PageDictionaryCopier
	{
		/// <summary>
		/// Copies a dictionary into a new indirect object. Direct dictionaries and arrays are
		/// copied too; indirect objects and references are shared.
		/// </summary>
		internal static PdfCosDictionary CopyPage(PdfCosDictionary source)
		{
			PdfCosDictionaryContainer copy = new PdfCosDictionaryContainer();
			foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in source.Items)
			{
				copy.Items[pair.Key] = CopyDirect(pair.Value);
			}
			copy.IsModified = true;
			return copy;
		}

		private static PdfCosObject CopyDirect(PdfCosObject value)
		{
			if (value is PdfCosDictionaryContainer)
			{
				return value;
			}

			PdfCosDictionary dictionary = value as PdfCosDictionary;
			if (dictionary != null)
			{
				PdfCosDictionary copy = new PdfCosDictionary();
				foreach (KeyValuePair<PdfCosName, PdfCosObject> pair in dictionary.Items)
				{
					copy.Items[pair.Key] = CopyDirect(pair.Value);
				}
				return copy;
			}

			PdfCosArray array = value as PdfCosArray;
			if (array != null)
			{
				PdfCosArray copy = new PdfCosArray();
				for (int i = 0; i < array.Length; i++)
				{
					copy.Add(CopyDirect(array[i]));
				}
				return copy;
			}

			return value;
		}
	}
}
