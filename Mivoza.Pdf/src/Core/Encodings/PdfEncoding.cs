/*
 * Turns PDF encoding descriptions into PdfEncoding objects that map between character codes and
 * text. CreateEncoding reads a name line and then binary code-to-Unicode records from a file or
 * stream into a CodeMapEncoding. HideServer and ViewAssistant pick a predefined encoding from a
 * PDF name or from an encoding dictionary, then apply its Differences array through RemoveConfig.
 * The base class supplies do-nothing defaults for the mapping members, and derived encodings
 * override them.
 */
namespace Mivoza.Pdf.Core.Encodings
{
	using System;
	using System.Collections.ObjectModel;
	using System.IO;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.NetStandard;
	public class PdfEncoding
	{
		private string captionHandle;
		public PdfEncoding()
		{
		}
		public static PdfEncoding CreateEncoding(string path)
		{
			using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return PdfEncoding.CreateEncoding(fileStream);
			}
		}
		/// <summary>
		/// The first line, up to a byte 10, is decoded as WinAnsi text into BuildControl with its
		/// last byte dropped, such as a carriage return before the line feed. Each later 4-byte
		/// record holds a big-endian 16-bit code and then a 16-bit Unicode value, so bytes 00 41 00
		/// 42 map code 65 to "B". Reading stops at the first short read.
		/// </summary>
		public static PdfEncoding CreateEncoding(Stream stream)
		{
			CodeMapEncoding memory = new CodeMapEncoding();
			byte[] buffer = new byte[32];
			int length = 0;
			int value;
			for (value = stream.ReadByte(); value != 10; value = stream.ReadByte())
			{
				buffer[length++] = (byte)value;
			}
			memory.BuildControl = PdfWinAnsiEncoding.FreePlugin.HideOptions(buffer, 0, length - 1);
			int code = 0;
			int unicode = 0;
			while (stream.Read(buffer, 0, 4) == 4)
			{
				code = (int)buffer[0] * 256 + (int)buffer[1];
				unicode = (int)buffer[2] * 256 + (int)buffer[3];
				memory.RemoveConfig(code, ((char)unicode).ToString());
			}
			return memory;
		}
		/// <summary>
		/// Any name not listed, including null, keeps the WinAnsi default, and all the listed CMap
		/// names share Ucs2Encoding.
		/// </summary>
		internal static PdfEncoding HideServer(string variableToken)
		{
			PdfEncoding pdfEncoding = new PdfWinAnsiEncoding();
			switch (variableToken)
			{
				case "/MacRomanEncoding":
					pdfEncoding = new PdfMacRomanEncoding();
					break;
				case "/Identity-H":
				case "/UniJIS-UCS2-H":
				case "/UniJIS-UTF16-H":
				case "/UniKS-UCS2-H":
				case "/UniKS-UTF16-H":
				case "/UniCNS-UCS2-H":
				case "/UniCNS-UTF16-H":
				case "/UniGB-UCS2-H":
				case "/UniGB-UTF16-H":
					pdfEncoding = new Ucs2Encoding();
					break;
			}
			return pdfEncoding;
		}
		/// <summary>
		/// Accepts either a bare encoding name or a dictionary with optional BaseEncoding and
		/// Differences entries; anything else gives WinAnsi.
		/// </summary>
		internal static PdfEncoding ViewAssistant(PdfCosObject variableToken)
		{
			PdfEncoding pdfEncoding = new PdfWinAnsiEncoding();
			PdfCosName pdfCosName = variableToken as PdfCosName;
			PdfCosDictionary pdfCosDictionary;
			if (pdfCosName != null)
			{
				pdfEncoding = PdfEncoding.HideServer(pdfCosName.Value);
			}
			else
			{
				pdfCosDictionary = (variableToken as PdfCosDictionary);
				if (pdfCosDictionary != null)
				{
					pdfCosName = ((pdfCosDictionary[PdfNames.BaseEncoding] as PdfCosName));
					if (pdfCosName != null)
					{
						pdfEncoding = PdfEncoding.HideServer(pdfCosName.Value);
					}
					PdfCosArray pdfCosArray = pdfCosDictionary[PdfNames.Differences] as PdfCosArray;
					if (pdfCosArray != null)
					{
						// In Differences a number sets the current code, and each name after it
						// maps to that code and advances it, so [32 /space /A] maps codes 32 and
						// 33.
						int code = 0;
						int index = 0;
						while (index < pdfCosArray.Length)
						{
							PdfCosNumber pdfCosNumber = pdfCosArray[index] as PdfCosNumber;
							if (pdfCosNumber != null)
							{
								code = (int)pdfCosNumber.Value;
							}
							PdfCosName pdfCosName2 = pdfCosArray[index] as PdfCosName;
							if (pdfCosName2 != null)
							{
								// Names keep their leading slash, which Substring(1) removes; a
								// bare "/" maps nothing but still advances the code.
								if (pdfCosName2.Value.Length > 1)
								{
									char glyph = (char)PdfAdobeGlyphList.LookupGlyphCode(pdfCosName2.Value.Substring(1));
									pdfEncoding.RemoveConfig(code, glyph.ToString());
								}
								code++;
							}
							index++;
						}
					}
				}
			}
			return pdfEncoding;
		}
		internal string BuildControl
		{
			get
			{
				return this.captionHandle;
			}
			set
			{
				this.captionHandle = value;
			}
		}
		internal virtual void RemoveConfig(int variableToken, string rootSession)
		{
		}
		internal virtual int InsertGroup(char variableToken)
		{
			return -1;
		}
		internal virtual char[] AllocateCommand(int variableToken)
		{
			return null;
		}
		internal virtual byte[] DetachDatabase(string variableToken)
		{
			return null;
		}
		internal virtual int DetachDatabase(string variableToken, byte[] rootSession)
		{
			return 0;
		}
		internal string HideOptions(byte[] variableToken)
		{
			if (variableToken == null)
			{
				return null;
			}
			return this.HideOptions(variableToken, 0, variableToken.Length);
		}
		internal virtual string HideOptions(byte[] variableToken, int rootSession, int userDataLength)
		{
			return null;
		}
		internal virtual bool SortTextFile(string variableToken)
		{
			return true;
		}
		/// <summary>
		/// Returns true as soon as one character has no WinAnsi position; null, empty or fully
		/// WinAnsi text gives false.
		/// </summary>
		internal static bool RebuildTreeNode(string variableToken)
		{
			if (variableToken == null)
			{
				return false;
			}
			PdfWinAnsiEncoding symbolLoader = new PdfWinAnsiEncoding();
			int index = 0;
			while (index < variableToken.Length)
			{
				if (symbolLoader.InsertGroup(variableToken[index]) == -1)
				{
					return true;
				}
				index++;
			}
			return false;
		}
	}
	public class PdfEncodingCollection : Collection<PdfEncoding>
	{
		internal PdfEncodingCollection()
		{
		}
	}
}
