/*
 * Reads an FDF stream into a flat list of field states. Load creates the document and Parse runs
 * the parser steps in order (header, cross-reference table, trailer, objects) before taking the
 * /FDF dictionary from the catalog and walking its /Fields array. ReadFields recurses through
 * /Kids, joining partial names with dots, and records one FdfFieldState per leaf with its value or
 * values and six flag numbers.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	internal class FdfFieldState
	{
		internal FdfFieldState() { }

		internal string Name { get; set; }

		internal string Value { get; set; }

		internal string[] Values { get; set; }

		/// <summary>
		/// ReadFields passes long.MaxValue as the fallback for every flag lookup, so this value is
		/// what a flag holds when it is not read from the field.
		/// </summary>
		internal long FieldFlags { get; set; } = long.MaxValue;

		internal long SetFieldFlags { get; set; } = long.MaxValue;

		internal long ClearFieldFlags { get; set; } = long.MaxValue;

		internal long AnnotationFlags { get; set; } = long.MaxValue;

		internal long SetAnnotationFlags { get; set; } = long.MaxValue;

		internal long ClearAnnotationFlags { get; set; } = long.MaxValue;

		internal PdfCosArray Options { get; set; }
	}

	internal class FdfFieldStateCollection : List<FdfFieldState>
	{
		internal FdfFieldStateCollection() { }
	}

	internal class FdfDocument
	{
		protected FdfDocument()
		{
			FilePath = "";
			Fields = new FdfFieldStateCollection();
		}

		public static FdfDocument Load(string filePath)
		{
			// The stream is opened here and passed on with a non-empty path, which makes Parse
			// dispose it; Load(Stream) passes an empty path, so a caller's stream stays open.
			FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);

			return Load(filePath, fileStream);

		}
		internal static FdfDocument Load(Stream inputStream)
		{
			return Load("", inputStream);
		}

		internal static FdfDocument Load(string filePath, Stream inputStream)
		{
			FdfDocument parser = new FdfDocument();

			parser.FilePath = filePath;

			try
			{
				parser.Parse(inputStream);
			}
			catch
			{
				throw;
			}
			finally
			{
				if (filePath != null)
					parser.Close();

			}

			return parser;
		}

		internal string FilePath { get; set; }

		public FdfFieldStateCollection Fields { get; }

		internal string SourceFile { get; private set; }

		internal void Close()
		{

		}

		void Parse(Stream inputStream)
		{
			// The starting position goes to ReadHeader, so the FDF data need not begin at offset
			// zero of the stream.
			long startPosition = inputStream.Position;

			FdfParser fdfParser = new FdfParser(inputStream);

			fdfParser.ReadHeader(startPosition);

			// These steps run in this order, and all must finish before Catalog is read below.
			fdfParser.ReadCrossReferenceTable();
			fdfParser.ReadTrailer();
			fdfParser.ReadObjects();

			PdfCosDictionary fdfDictionary = fdfParser.Catalog[PdfNames.FDF] as PdfCosDictionary;

			if (fdfDictionary != null)
			{
				PdfCosArray fieldsArray = fdfDictionary[PdfNames.Fields] as PdfCosArray;

				if (fieldsArray != null)
				{
					ReadFields(fieldsArray, "", Fields);
				}
			}

			SourceFile = fdfDictionary.GetKeyValueAsString("/F", "");

			if (FilePath != "")
				inputStream.Dispose();
		}

		internal void ReadFields(PdfCosArray fieldsArray, string name, FdfFieldStateCollection fieldsState)
		{
			for (int i = 0; i < fieldsArray.Length; i++)
			{
				PdfCosDictionary fieldObject = fieldsArray[i] as PdfCosDictionary;

				string fieldName = fieldObject.GetKeyValueAsString("/T", "");

				// Partial names are joined with dots: a parent "address" and a child "city" give
				// "address.city"; top-level fields get no prefix.
				if (name != "")
				{
					fieldName = name + "." + fieldName;
				}

				PdfCosArray childrenArray = fieldObject[PdfNames.Kids] as PdfCosArray;

				// An empty Kids array counts as a leaf. Children are added to the same collection,
				// so the result is flat.
				if (childrenArray != null && childrenArray.Length > 0) // Field has children fields
				{
					ReadFields(childrenArray, fieldName, fieldsState);
				}
				else // Field is childless and holds a value
				{
					FdfFieldState fieldState = new FdfFieldState();
					fieldState.Name = fieldName;
					// read value

					PdfCosArray valueArray = fieldObject[PdfNames.V] as PdfCosArray;

					// An array /V fills Values and leaves Value null; otherwise Value gets the
					// entry, or an empty string when absent.
					if (valueArray != null)
					{
						fieldState.Values = new string[valueArray.Length];

						for (int j = 0; j < valueArray.Length; j++)
						{
							fieldState.Values[j] = valueArray[j].ToString();
						}
					}
					else
					{
						fieldState.Value = fieldObject.GetKeyValueAsString(PdfNames.V, "");
					}

					fieldState.FieldFlags = (long)fieldObject.GetKeyValueAsNumber("/Ff", long.MaxValue);
					fieldState.SetFieldFlags = (long)fieldObject.GetKeyValueAsNumber("/SetFf", long.MaxValue);
					fieldState.ClearFieldFlags = (long)fieldObject.GetKeyValueAsNumber("/ClrFf", long.MaxValue);
					fieldState.AnnotationFlags = (long)fieldObject.GetKeyValueAsNumber("/F", long.MaxValue);
					fieldState.SetAnnotationFlags = (long)fieldObject.GetKeyValueAsNumber("/SetF", long.MaxValue);
					fieldState.ClearAnnotationFlags = (long)fieldObject.GetKeyValueAsNumber("/ClrF", long.MaxValue);

					fieldsState.Add(fieldState);
				}
			}
		}
	}
}
