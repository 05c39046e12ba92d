/*
 * Works on the raw dictionaries of PDF form fields and widget annotations, walking /Parent and
 * /Kids links to find inherited values such as the default appearance, fonts, field type and full
 * dotted name. It also splits a field from its widget, builds parent chains from dotted names, and
 * turns terminal dictionaries into typed PdfField objects. CollectFields drives the tree walk and
 * hands each terminal node to CreateField, which classifies it through GetFieldType.
 * GetSubstituteFont swaps a font for one suited to the script found in a value, storing what it
 * builds in a cache the caller owns. DetachDatabase flattens a widget by registering the
 * appearance chosen by GetAppearanceStream as a page XObject and appending operators that draw it
 * to the given content stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Has no fields, so every helper depends only on the dictionaries, streams and cache passed to
	/// it.
	/// </summary>
	internal class PdfFormFieldHelper
	{
		public PdfFormFieldHelper()
		{
		}

		/// <summary>
		/// Returns the widget annotation for a field. A dictionary with no /Kids, a /Subtype of
		/// /Widget and no /FT is already a widget and is returned as is; any other field gets a new
		/// child widget built for it.
		/// </summary>
		internal static PdfCosDictionary SplitWidget(PdfCosDictionary field)
		{
			string keyValueAsString = field.GetKeyValueAsString("/Subtype", "");
			string keyValueAsString2 = field.GetKeyValueAsString("/FT", "");
			PdfCosDictionaryContainer pdfCosDictionaryContainer = null;
			PdfCosArray pdfCosArray = field[PdfNames.Kids] as PdfCosArray;
			// The cast can give null if the widget dictionary is not a PdfCosDictionaryContainer.
			if (pdfCosArray == null && keyValueAsString == "/Widget" && keyValueAsString2 == "")
			{
				pdfCosDictionaryContainer = (field as PdfCosDictionaryContainer);
			}
			else
			{
				// The new /Kids array holds only the new widget, and that array is assigned in
				// place of any /Kids value the field already had.
				pdfCosArray = new PdfCosArray();
				field[PdfNames.Kids] = pdfCosArray;
				pdfCosDictionaryContainer = new PdfCosDictionaryContainer();
				pdfCosDictionaryContainer[PdfNames.Type] = PdfNames.Annot;
				pdfCosDictionaryContainer[PdfNames.Subtype] = PdfNames.Widget;
				pdfCosDictionaryContainer[PdfNames.Parent] = field;
				pdfCosArray.Add(pdfCosDictionaryContainer);
				// MoveKey writes only keys the field has, so /Type and /Subtype set above are
				// replaced only when the field carries its own values.
				PdfFormFieldHelper.MoveKey("/Type", field, pdfCosDictionaryContainer);
				PdfFormFieldHelper.MoveKey("/Subtype", field, pdfCosDictionaryContainer);
				PdfFormFieldHelper.MoveKey("/Rect", field, pdfCosDictionaryContainer);
				PdfFormFieldHelper.MoveKey("/AP", field, pdfCosDictionaryContainer);
				PdfFormFieldHelper.MoveKey("/AA", field, pdfCosDictionaryContainer);
				PdfFormFieldHelper.MoveKey("/AS", field, pdfCosDictionaryContainer);
				PdfFormFieldHelper.MoveKey("/F", field, pdfCosDictionaryContainer);
				PdfFormFieldHelper.MoveKey("/MK", field, pdfCosDictionaryContainer);
				PdfFormFieldHelper.MoveKey("/BS", field, pdfCosDictionaryContainer);
				PdfFormFieldHelper.MoveKey("/P", field, pdfCosDictionaryContainer);
			}
			return pdfCosDictionaryContainer;
		}

		/// <summary>
		/// Moves one entry: a missing key leaves both dictionaries untouched, and an existing
		/// target value is overwritten.
		/// </summary>
		private static void MoveKey(string key, PdfCosDictionary source, PdfCosDictionary target)
		{
			PdfCosObject pdfCosObject = source[key];
			if (pdfCosObject != null)
			{
				source[key] = null;
				target[key] = pdfCosObject;
			}
		}

		/// <summary>
		/// Returns the first non-empty /DA found on the field or its nearest ancestor, or "" if no
		/// dictionary in the chain has one.
		/// </summary>
		internal static string GetDefaultAppearance(PdfCosDictionary field)
		{
			PdfCosDictionary pdfCosDictionary = field[PdfNames.Parent] as PdfCosDictionary;
			string text = field.GetKeyValueAsString("/DA", "");
			while (text == "" && pdfCosDictionary != null)
			{
				text = pdfCosDictionary.GetKeyValueAsString("/DA", "");
				pdfCosDictionary = (pdfCosDictionary[PdfNames.Parent] as PdfCosDictionary);
			}
			return text;
		}

		/// <summary>
		/// Returns null when no font is found and the name has no built-in fallback. A fallback
		/// dictionary is new and is not added to any resource dictionary.
		/// </summary>
		internal static PdfCosDictionary FindFontDictionary(PdfCosDictionary widget, string fontName)
		{
			PdfCosDictionary pdfCosDictionary = null;
			// The first lookup uses only the widget's own normal appearance resources, /AP /N
			// /Resources /Font, by the exact name.
			PdfCosDictionary pdfCosDictionary2 = widget[PdfNames.AP] as PdfCosDictionary;
			if (pdfCosDictionary2 != null)
			{
				PdfCosDictionary pdfCosDictionary3 = pdfCosDictionary2[PdfNames.N] as PdfCosDictionary;
				if (pdfCosDictionary3 != null)
				{
					PdfCosDictionary pdfCosDictionary4 = pdfCosDictionary3[PdfNames.Resources] as PdfCosDictionary;
					if (pdfCosDictionary4 != null)
					{
						PdfCosDictionary pdfCosDictionary5 = pdfCosDictionary4[PdfNames.Font] as PdfCosDictionary;
						if (pdfCosDictionary5 != null)
						{
							pdfCosDictionary = (pdfCosDictionary5[fontName] as PdfCosDictionary);
						}
					}
				}
			}
			// Names are tried in this order, each across the whole widget-to-root /DR chain,
			// before the next name is tried. For example, "/F1" is searched on every level before
			// "/Helv" is.
			string[] array = new string[]
			{
				fontName,
				"/Helv",
				"/Helvetica"
			};
			int num = 0;
			do
			{
				PdfCosDictionary pdfCosDictionary6 = widget;
				while (pdfCosDictionary == null && pdfCosDictionary6 != null)
				{
					PdfCosDictionary pdfCosDictionary7 = pdfCosDictionary6[PdfNames.DR] as PdfCosDictionary;
					if (pdfCosDictionary7 != null)
					{
						PdfCosDictionary pdfCosDictionary8 = pdfCosDictionary7[PdfNames.Font] as PdfCosDictionary;
						if (pdfCosDictionary8 != null)
						{
							// This lookup goes through GetKeyValueAsDictionary, not the indexer
							// used for /AP above.
							pdfCosDictionary = (pdfCosDictionary8.GetKeyValueAsDictionary(array[num], null) as PdfCosDictionary);
						}
					}
					if (pdfCosDictionary != null)
					{
						break;
					}
					pdfCosDictionary6 = (pdfCosDictionary6[PdfNames.Parent] as PdfCosDictionary);
				}
				if (pdfCosDictionary != null)
				{
					break;
				}
				num++;
			}
			while (num != array.Length);
			// Only the requested name chooses the fallback, so "/Helv" or "/Arial" gives Type1
			// Helvetica with WinAnsiEncoding, and "/Cour" or "/Courier" gives Courier.
			if (pdfCosDictionary == null)
			{
				if (fontName == "/Arial" || fontName == "/ArialMT" || fontName == "/Helv" || fontName == "/Helvetica")
				{
					pdfCosDictionary = new PdfCosDictionaryContainer();
					pdfCosDictionary[PdfNames.Type] = PdfNames.Font;
					pdfCosDictionary[PdfNames.Subtype] = PdfNames.Type1;
					pdfCosDictionary[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
					pdfCosDictionary[PdfNames.BaseFont] = PdfNames.Helvetica;
				}
				else if (fontName == "/Cour" || fontName == "/Courier")
				{
					pdfCosDictionary = new PdfCosDictionaryContainer();
					pdfCosDictionary[PdfNames.Type] = PdfNames.Font;
					pdfCosDictionary[PdfNames.Subtype] = PdfNames.Type1;
					pdfCosDictionary[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
					pdfCosDictionary[PdfNames.BaseFont] = PdfNames.Courier;
				}
			}
			return pdfCosDictionary;
		}

		/// <summary>
		/// Builds a detached copy of a field with its full dotted name and with ancestor attributes
		/// filled in. Returns null for a null field, and also when neither the field nor any
		/// ancestor checked has an /FT.
		/// </summary>
		internal static PdfCosDictionary GetQualifiedCopy(PdfCosDictionary field)
		{
			if (field == null)
			{
				return null;
			}
			PdfCosDictionaryContainer pdfCosDictionaryContainer = new PdfCosDictionaryContainer(field);
			// The copy loses its parent link, so the inherited values are copied into it.
			pdfCosDictionaryContainer[PdfNames.Parent] = null;
			string text = field.GetKeyValueAsString("/T", "");
			string text2 = field.GetKeyValueAsString("/FT", "");
			// Goes from the nearest ancestor outwards. Nearer ancestors are processed first, so
			// they fill each missing key before farther ones can.
			for (PdfCosDictionary pdfCosDictionary = field[PdfNames.Parent] as PdfCosDictionary; pdfCosDictionary != null; pdfCosDictionary = (pdfCosDictionary[PdfNames.Parent] as PdfCosDictionary))
			{
				// /FT is read before the title check, so an untitled ancestor still supplies the
				// type even though the walk stops there.
				if (text2 == "")
				{
					text2 = pdfCosDictionary.GetKeyValueAsString("/FT", "");
				}
				string text3 = pdfCosDictionary.GetKeyValueAsString("/T", "");
				if (text3 == "")
				{
					break;
				}
				if (text2 == "")
				{
					text2 = pdfCosDictionary.GetKeyValueAsString("/FT", "");
				}
				// Prepends each ancestor title. For example, "city" under "address" under "form"
				// becomes "form.address.city". A field with an empty /T takes its parent's title
				// alone.
				text = ((text != "") ? (text3 + "." + text) : text3);
				using (IEnumerator<string> enumerator = ((IEnumerable<string>)pdfCosDictionary.Keys).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						string text4 = enumerator.Current;
						if (!(text4 == "/Kids"))
						{
							if (!(text4 == "/Parent"))
							{
								// Only keys the copy lacks are filled, and each takes the
								// ancestor's value through Copy().
								if (pdfCosDictionaryContainer[text4] == null)
								{
									pdfCosDictionaryContainer[text4] = pdfCosDictionary[text4].Copy();
								}
								else if (text4 == "/AA" || pdfCosDictionary[PdfNames.AA] != null)
								{
									// If the copy already has the key and the ancestor has /AA,
									// the ancestor's /AA entries are written into the copy's /AA.
									// Entries with the same name take the ancestor's value.
									PdfCosDictionary pdfCosDictionary2 = pdfCosDictionaryContainer[PdfNames.AA] as PdfCosDictionary;
									if (pdfCosDictionary2 == null)
									{
										pdfCosDictionary2 = new PdfCosDictionary();
									}
									PdfCosDictionary pdfCosDictionary3 = pdfCosDictionary[PdfNames.AA] as PdfCosDictionary;
									foreach (string text5 in pdfCosDictionary3.Keys)
									{
										pdfCosDictionary2[text5] = pdfCosDictionary3[text5].Copy();
									}
									if (pdfCosDictionary2.Count > 0)
									{
										pdfCosDictionaryContainer[PdfNames.AA] = pdfCosDictionary2;
									}
								}
							}
						}
					}
				}
			}
			// The /T written here replaces the partial title copied from the field with the
			// qualified name.
			if (text2 != "")
			{
				pdfCosDictionaryContainer[PdfNames.T] = new PdfCosString(text);
			}
			else
			{
				pdfCosDictionaryContainer = null;
			}
			return pdfCosDictionaryContainer;
		}

		/// <summary>
		/// Adds every terminal field under the given kids to fields, descending through
		/// intermediate nodes by recursion.
		/// </summary>
		internal static void CollectFields(PdfCosArray kids, PdfFieldCollection fields)
		{
			for (int i = 0; i < kids.Length; i++)
			{
				PdfCosDictionary pdfCosDictionary = kids[i] as PdfCosDictionary;
				if (pdfCosDictionary != null)
				{
					PdfCosArray pdfCosArray = pdfCosDictionary[PdfNames.Kids] as PdfCosArray;
					// A node with a non-empty /Kids is first assumed to be an intermediate node,
					// and only its first kid is checked to confirm this.
					bool flag = pdfCosArray != null && pdfCosArray.Length != 0;
					if (flag)
					{
						PdfCosDictionary pdfCosDictionary2 = pdfCosArray[0] as PdfCosDictionary;
						if (pdfCosDictionary2 != null)
						{
							string keyValueAsString = pdfCosDictionary2.GetKeyValueAsString("/Subtype", "");
							string keyValueAsString2 = pdfCosDictionary2.GetKeyValueAsString("/T", "");
							// If the first kid is a widget with no /T, its kids are widgets of
							// this node, so the node itself is treated as the terminal field.
							if (keyValueAsString == "/Widget" && keyValueAsString2.Length == 0)
							{
								flag = false;
							}
						}
						else
						{
							// A first kid that is not a dictionary also makes the node a terminal
							// field.
							flag = false;
						}
					}
					if (flag)
					{
						PdfFormFieldHelper.CollectFields(pdfCosArray, fields);
					}
					else
					{
						// Terminal nodes are built with rootSession false.
						PdfField value = PdfFormFieldHelper.CreateField(pdfCosDictionary, false);
						fields.JoinProcess(value);
					}
				}
			}
		}

		/// <summary>
		/// Splits the /T on '.' into a chain of new ancestors and returns the topmost one. For
		/// "a.b.c" the field's /T becomes "c", it gets a new parent "b", and that parent gets a new
		/// parent "a", which is returned. A name without dots returns the field itself.
		/// </summary>
		internal static PdfCosDictionary ExpandDottedName(PdfCosDictionary field)
		{
			string[] array = field.GetKeyValueAsString("/T", "").Split(new char[]
			{
				'.'
			});
			PdfCosDictionary pdfCosDictionary = field;
			field[PdfNames.T] = new PdfCosString(array[array.Length - 1]);
			for (int i = array.Length - 2; i >= 0; i--)
			{
				PdfCosDictionaryContainer pdfCosDictionaryContainer = new PdfCosDictionaryContainer();
				pdfCosDictionaryContainer[PdfNames.T] = new PdfCosString(array[i]);
				// Each link sets /Parent on the child, replacing any existing parent, and gives
				// the new node a one-element /Kids. The topmost node has no /Parent.
				pdfCosDictionary[PdfNames.Parent] = pdfCosDictionaryContainer;
				PdfCosArray pdfCosArray = new PdfCosArray();
				pdfCosArray.Add(pdfCosDictionary);
				pdfCosDictionaryContainer[PdfNames.Kids] = pdfCosArray;
				pdfCosDictionary = pdfCosDictionaryContainer;
			}
			return pdfCosDictionary;
		}

		/// <summary>
		/// Turns one terminal dictionary into a PdfField subclass chosen by its /FT and /Ff, and
		/// passes the original dictionary to the constructor.
		/// </summary>
		internal static PdfField CreateField(PdfCosDictionary dictionary, bool rootSession)
		{
			string keyValueAsString = dictionary.GetKeyValueAsString("/T", "");
			string keyValueAsString2 = dictionary.GetKeyValueAsString("/FT", "");
			int num = dictionary.GetKeyValueAsInt("/Ff", 0);
			PdfFieldType pdfFieldType = PdfFormFieldHelper.GetFieldType(keyValueAsString2, num);
			// A widget kid has no type of its own, so its direct parent's /T, /FT and /Ff are used
			// instead. Only one level is checked.
			if (pdfFieldType == PdfFieldType.Unknown && dictionary[PdfNames.Parent] != null)
			{
				PdfCosDictionary pdfCosDictionary = dictionary[PdfNames.Parent] as PdfCosDictionary;
				if (pdfCosDictionary != null)
				{
					keyValueAsString = pdfCosDictionary.GetKeyValueAsString("/T", "");
					string keyValueAsString3 = pdfCosDictionary.GetKeyValueAsString("/FT", "");
					num = pdfCosDictionary.GetKeyValueAsInt("/Ff", 0);
					pdfFieldType = PdfFormFieldHelper.GetFieldType(keyValueAsString3, num);
				}
			}
			// An untitled field gets a fresh GUID string as its name, so two calls never produce
			// the same name.
			if (keyValueAsString == "")
			{
				Guid guid = Guid.NewGuid();
				keyValueAsString = guid.ToString();
			}
			PdfField result = null;
			switch (pdfFieldType)
			{
			case PdfFieldType.TextBox:
				result = new PdfTextBoxField(keyValueAsString, dictionary, rootSession);
				break;
			case PdfFieldType.PushButton:
				result = new PdfPushButtonField(keyValueAsString, dictionary, rootSession);
				break;
			case PdfFieldType.CheckBox:
				result = new PdfCheckBoxField(keyValueAsString, dictionary, rootSession);
				break;
			case PdfFieldType.RadioButton:
				result = new PdfRadioButtonField(keyValueAsString, dictionary, rootSession);
				break;
			case PdfFieldType.ComboBox:
				result = new PdfComboBoxField(keyValueAsString, dictionary, rootSession);
				break;
			case PdfFieldType.ListBox:
				result = new PdfListBoxField(keyValueAsString, dictionary, rootSession);
				break;
			case PdfFieldType.Signature:
				result = new PdfSignatureField(keyValueAsString, dictionary, rootSession);
				break;
			case PdfFieldType.Unknown:
				result = new PdfField(keyValueAsString);
				break;
			}
			return result;
		}

		/// <summary>
		/// Maps /FT and the /Ff flags to a field type; any other /FT gives Unknown. For /Btn, 65536
		/// selects push button; otherwise 32768 selects radio button rather than check box. For
		/// /Ch, 131072 selects combo box rather than list box. For example, /Btn with Ff 49152 has
		/// 32768 set but not 65536, so it is a radio button.
		/// </summary>
		private static PdfFieldType GetFieldType(string fieldType, int flags)
		{
			PdfFieldType result = PdfFieldType.Unknown;
			if (fieldType == "/Tx")
			{
				result = PdfFieldType.TextBox;
			}
			if (fieldType == "/Btn" && (flags & 65536) == 65536)
			{
				result = PdfFieldType.PushButton;
			}
			if (fieldType == "/Btn" && (flags & 65536) != 65536 && (flags & 32768) != 32768)
			{
				result = PdfFieldType.CheckBox;
			}
			if (fieldType == "/Btn" && (flags & 65536) != 65536 && (flags & 32768) == 32768)
			{
				result = PdfFieldType.RadioButton;
			}
			if (fieldType == "/Ch" && (flags & 131072) == 131072)
			{
				result = PdfFieldType.ComboBox;
			}
			if (fieldType == "/Ch" && (flags & 131072) != 131072)
			{
				result = PdfFieldType.ListBox;
			}
			if (fieldType == "/Sig")
			{
				result = PdfFieldType.Signature;
			}
			return result;
		}

		/// <summary>
		/// Returns a font suited to the script code that TextLayoutHelper.DetectScript gives for
		/// the value. An empty value, an unhandled code, or a load that fails leaves the original
		/// font. Fonts built here are stored in fontCache under "Font:" plus a name, and a cached
		/// instance keeps the size it was created with.
		/// </summary>
		internal static PdfFont GetSubstituteFont(PdfFont font, string value, Dictionary<string, object> fontCache)
		{
			PdfFont pdfFont = font;
			if (!string.IsNullOrEmpty(value))
			{
				int num = TextLayoutHelper.DetectScript(value);
				if (num == 1)
				{
					PdfStandardFont pdfStandardFont = font as PdfStandardFont;
					if (pdfStandardFont != null)
					{
						// A standard face not listed in the switch keeps the "Arial" default.
						string text = "Arial";
						switch (pdfStandardFont.FontFace)
						{
						case PdfStandardFontFace.Helvetica:
							text = "Arial";
							break;
						case PdfStandardFontFace.Courier:
							text = "Courier New";
							break;
						case PdfStandardFontFace.TimesRoman:
							text = "Times New Roman";
							break;
						}
						if (fontCache.ContainsKey("Font:" + text))
						{
							pdfFont = (fontCache["Font:" + text] as PdfTrueTypeFont);
						}
						else
						{
							// If no stream comes back for the family, the original standard font
							// is kept and nothing is cached.
							Stream stream = OtfParser.SaveToolbar(text, 0);
							if (stream != null)
							{
								pdfFont = new PdfTrueTypeFont(stream, 0, 10.0, true, true, null);
								pdfFont.Size = font.Size;
								fontCache["Font:" + text] = pdfFont;
							}
						}
					}
					else
					{
						// For code 1, a simple TrueType font is cloned through CloneDrive and
						// cached by its resource name. Other font kinds are returned unchanged.
						PdfTrueTypeFont pdfTrueTypeFont = font as PdfTrueTypeFont;
						if (pdfTrueTypeFont != null && pdfTrueTypeFont.IsSimpleFont)
						{
							if (fontCache.ContainsKey("Font:" + pdfTrueTypeFont.ResourceName))
							{
								pdfFont = (fontCache["Font:" + pdfTrueTypeFont.ResourceName] as PdfTrueTypeFont);
							}
							else
							{
								pdfFont = pdfTrueTypeFont.CloneDrive();
								fontCache["Font:" + pdfTrueTypeFont.ResourceName] = pdfFont;
							}
						}
					}
				}
				else if (num == 3)
				{
					// For codes 2, 3 and 4, a font that already uses Ucs2Encoding is kept.
					// Otherwise a standard CJK font is used: code 2 gives
					// HanyangSystemsGothicMedium, code 3 gives SinoTypeSongLight, and code 4 gives
					// KozMinProVIRegular.
					if (font.FontEncoding != null && font.FontEncoding is Ucs2Encoding)
					{
						pdfFont = font;
					}
					else if (fontCache.ContainsKey("Font:SinoTypeSongLight"))
					{
						pdfFont = (fontCache["Font:SinoTypeSongLight"] as PdfStandardCjkFont);
					}
					else
					{
						pdfFont = new PdfStandardCjkFont(PdfStandardFontFace.SinoTypeSongLight, font.Size);
						fontCache["Font:SinoTypeSongLight"] = pdfFont;
					}
				}
				else if (num == 4)
				{
					if (font.FontEncoding != null && font.FontEncoding is Ucs2Encoding)
					{
						pdfFont = font;
					}
					else if (fontCache.ContainsKey("Font:KozMinProVIRegular"))
					{
						pdfFont = (fontCache["Font:KozMinProVIRegular"] as PdfStandardCjkFont);
					}
					else
					{
						pdfFont = new PdfStandardCjkFont(PdfStandardFontFace.KozMinProVIRegular, font.Size);
						fontCache["Font:KozMinProVIRegular"] = pdfFont;
					}
				}
				else if (num == 2)
				{
					if (font.FontEncoding != null && font.FontEncoding is Ucs2Encoding)
					{
						pdfFont = font;
					}
					else if (fontCache.ContainsKey("Font:HanyangSystemsGothicMedium"))
					{
						pdfFont = (fontCache["Font:HanyangSystemsGothicMedium"] as PdfStandardCjkFont);
					}
					else
					{
						pdfFont = new PdfStandardCjkFont(PdfStandardFontFace.HanyangSystemsGothicMedium, font.Size);
						fontCache["Font:HanyangSystemsGothicMedium"] = pdfFont;
					}
				}
			}
			return pdfFont;
		}

		/// <summary>
		/// Returns the normal appearance stream for the widget's current state, or null if there is
		/// none.
		/// </summary>
		internal static PdfCosStream GetAppearanceStream(PdfAnnotation annotation, PdfCosDictionary dictionary)
		{
			PdfCosStream pdfCosStream = null;
			PdfCosDictionary pdfCosDictionary = dictionary[PdfNames.AP] as PdfCosDictionary;
			// A missing /AP is rebuilt through the annotation, when one is given, and then read
			// again.
			if (pdfCosDictionary == null && annotation != null)
			{
				annotation.RebuildAppearance();
				pdfCosDictionary = (dictionary[PdfNames.AP] as PdfCosDictionary);
			}
			if (pdfCosDictionary != null)
			{
				PdfCosDictionary pdfCosDictionary2 = pdfCosDictionary[PdfNames.N] as PdfCosDictionary;
				// With a non-empty /AS, /N is treated as a state dictionary and the entry for that
				// state is taken. For example, /AS /On picks /N /On.
				string keyValueAsString = dictionary.GetKeyValueAsString(PdfNames.AS, "");
				if (keyValueAsString != "" && pdfCosDictionary2 != null)
				{
					pdfCosDictionary2 = (pdfCosDictionary2[keyValueAsString] as PdfCosDictionary);
				}
				pdfCosStream = (pdfCosDictionary2 as PdfCosStream);
			}
			if (pdfCosStream != null)
			{
				// /Subtype /Form is set on the stream so the page can use it as a form XObject.
				pdfCosStream[PdfNames.Subtype] = PdfNames.Form;
			}
			return pdfCosStream;
		}

		/// <summary>
		/// Draws the widget's appearance into the page content stream by appending a scaled XObject
		/// call to stream. The appearance is also registered in the page resources.
		/// </summary>
		internal static void DetachDatabase(PdfAnnotation annotation, PdfCosDictionary dictionary, Stream stream, bool propStoreMap)
		{
			// When propStoreMap is true, an empty text field that has no /MK background or border
			// colour is skipped, because drawing it would add nothing visible.
			if (propStoreMap)
			{
				string text = "";
				bool flag = false;
				if (dictionary[PdfNames.FT] != null)
				{
					text = dictionary.GetKeyValueAsString(PdfNames.FT, "");
				}
				else
				{
					PdfCosDictionary pdfCosDictionary = dictionary[PdfNames.Parent] as PdfCosDictionary;
					if (pdfCosDictionary != null)
					{
						text = pdfCosDictionary.GetKeyValueAsString(PdfNames.FT, "");
						flag = true;
					}
				}
				// flag records that /FT came from the parent, and only in that case is the
				// parent's /V used in place of a missing or empty value.
				if (text == "/Tx")
				{
					string text2 = "";
					if (dictionary[PdfNames.V] != null)
					{
						text2 = dictionary.GetKeyValueAsString(PdfNames.V, "");
						if (text2 == "" & flag)
						{
							text2 = (dictionary[PdfNames.Parent] as PdfCosDictionary).GetKeyValueAsString(PdfNames.V, "");
						}
					}
					else if (flag)
					{
						text2 = (dictionary[PdfNames.Parent] as PdfCosDictionary).GetKeyValueAsString(PdfNames.V, "");
					}
					if (text2 == "")
					{
						PdfCosDictionary pdfCosDictionary2 = dictionary[PdfNames.MK] as PdfCosDictionary;
						if (pdfCosDictionary2 == null)
						{
							return;
						}
						PdfCosArray pdfCosArray = pdfCosDictionary2[PdfNames.BG] as PdfCosArray;
						PdfCosArray pdfCosArray2 = pdfCosDictionary2[PdfNames.BC] as PdfCosArray;
						if (pdfCosArray == null && pdfCosArray2 == null)
						{
							return;
						}
					}
				}
			}
			// A /Rect without exactly four numbers is skipped. Corners may come in any order. For
			// example, [100 700 50 720] gives x 50, y 700, width 50 and height 20.
			PdfCosArray pdfCosArray3 = dictionary[PdfNames.Rect] as PdfCosArray;
			if (pdfCosArray3 == null || pdfCosArray3.Length != 4)
			{
				return;
			}
			double elementAsNumber = pdfCosArray3.GetElementAsNumber(0);
			double elementAsNumber2 = pdfCosArray3.GetElementAsNumber(1);
			double elementAsNumber3 = pdfCosArray3.GetElementAsNumber(2);
			double elementAsNumber4 = pdfCosArray3.GetElementAsNumber(3);
			double num = Math.Min(elementAsNumber, elementAsNumber3);
			double num2 = Math.Min(elementAsNumber2, elementAsNumber4);
			double num3 = Math.Abs(elementAsNumber3 - elementAsNumber);
			double num4 = Math.Abs(elementAsNumber4 - elementAsNumber2);
			PdfCosStream pdfCosStream = PdfFormFieldHelper.GetAppearanceStream(annotation, dictionary);
			// An appearance with zero width or height is not drawn.
			if (pdfCosStream != null && num3 > 0.0 && num4 > 0.0)
			{
				PdfCosDictionary pdfCosDictionary3 = dictionary[PdfNames.P] as PdfCosDictionary;
				// A widget without a /P page reference has no page resources to write into, so
				// it is not drawn.
				if (pdfCosDictionary3 == null)
				{
					return;
				}
				PdfCosDictionary pdfCosDictionary4 = pdfCosDictionary3[PdfNames.Resources] as PdfCosDictionary;
				// Resources inherited through the page tree's /Parent chain are written into where
				// they are found. A new dictionary is attached to the page only when no level has
				// one.
				if (pdfCosDictionary4 == null)
				{
					PdfCosDictionary pdfCosDictionary5 = pdfCosDictionary3;
					PdfCosDictionary pdfCosDictionary6 = pdfCosDictionary5[PdfNames.Resources] as PdfCosDictionary;
					while (pdfCosDictionary6 == null)
					{
						pdfCosDictionary5 = (pdfCosDictionary5[PdfNames.Parent] as PdfCosDictionary);
						if (pdfCosDictionary5 == null)
						{
							break;
						}
						pdfCosDictionary6 = (pdfCosDictionary5[PdfNames.Resources] as PdfCosDictionary);
					}
					if (pdfCosDictionary6 == null)
					{
						pdfCosDictionary4 = new PdfCosDictionary();
						pdfCosDictionary3[PdfNames.Resources] = pdfCosDictionary4;
					}
					else
					{
						pdfCosDictionary4 = pdfCosDictionary6;
					}
				}
				PdfCosDictionary pdfCosDictionary7 = pdfCosDictionary4[PdfNames.XObject] as PdfCosDictionary;
				if (pdfCosDictionary7 == null)
				{
					pdfCosDictionary7 = new PdfCosDictionary();
					pdfCosDictionary4[PdfNames.XObject] = pdfCosDictionary7;
				}
				double[] array = null;
				PdfMatrix pdfMatrix = new PdfMatrix();
				// A /Matrix shorter than six numbers is padded with zeros and written back, so the
				// stream and the transform used here agree. Without a /Matrix, the identity
				// PdfMatrix is used.
				PdfCosArray pdfCosArray4 = pdfCosStream[PdfNames.Matrix] as PdfCosArray;
				if (pdfCosArray4 != null)
				{
					array = pdfCosArray4.ToDoubleArray();
					if (array.Length < 6)
					{
						double[] destinationArray = new double[6];
						Array.Copy(array, destinationArray, array.Length);
						array = destinationArray;
						pdfCosStream[PdfNames.Matrix] = new PdfCosArray(array);
					}
					pdfMatrix = new PdfMatrix(array[0], array[1], array[2], array[3], array[4], array[5]);
				}
				PdfCosArray pdfCosArray5 = pdfCosStream[PdfNames.BBox] as PdfCosArray;
				// A missing /BBox is set to the unit square so the scale computed below always has
				// a box to work with.
				if (pdfCosArray5 == null)
				{
					pdfCosArray5 = new PdfCosArray(new double[]
					{
						0.0,
						0.0,
						1.0,
						1.0
					});
					pdfCosStream[PdfNames.BBox] = pdfCosArray5;
				}
				double[] array2 = pdfCosArray5.ToDoubleArray();
				double[] array3 = pdfMatrix.TransformRectangle(array2[0], array2[1], array2[2], array2[3]);
				// Scales the transformed box onto the rect. A zero-width or zero-height box gives
				// a scale of 0 rather than a division by zero. For example, BBox [0 0 200 40] with
				// identity and rect width 100, height 20 gives a scale of 0.5 on each axis.
				double num5 = (array3[2] == array3[0]) ? 0.0 : (num3 / (array3[2] - array3[0]));
				double num6 = (array3[3] == array3[1]) ? 0.0 : (num4 / (array3[3] - array3[1]));
				// The translation moves the transformed box's lower-left corner onto the rect
				// corner. With BBox [0 0 100 20] on rect [50 700 150 720], the result is "1 0 0 1
				// 50 700 cm".
				double num7 = num - array3[0] * num5;
				double num8 = num2 - array3[1] * num6;
				// Output is always appended after the existing content. q and Q keep the cm
				// transform from affecting later content.
				stream.Seek(0L, SeekOrigin.End);
				PdfTokenWriter.Write(stream, "q ");
				PdfTokenWriter.WriteNumbers(stream, new double[]
				{
					num5,
					0.0,
					0.0,
					num6,
					num7,
					num8
				});
				PdfTokenWriter.Write(stream, " cm ");
				// Picks the first unused name /An1, /An2, ... in the XObject dictionary, so
				// earlier flattened widgets are not overwritten.
				int num9 = 1;
				string text3 = "/An" + num9.ToString();
				while (pdfCosDictionary7[text3] != null)
				{
					num9++;
					text3 = "/An" + num9.ToString();
				}
				PdfTokenWriter.Write(stream, text3 + " Do Q\n");
				pdfCosDictionary7[text3] = pdfCosStream;
			}
		}
	}
}
