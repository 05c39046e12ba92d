using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// A font as the renderer uses it: the font program (RebuildTreeNode), the descriptor
	/// metrics, the code-to-CID CMap (SearchSymbol), the code-to-glyph table (OpenDialog) and the
	/// widths (ClearBookmark as first, last, width triples; EnableFunction the default triple).
	/// FontFactory fills it from the PDF font dictionary.
	/// </summary>
	internal class RenderFont
	{
		internal RenderFont()
		{
			this.EnableFunction = new ushort[] { 0, 0xFFFF, 0 };
			// Simple fonts are written horizontally; composite fonts take the direction of their
			// CMap.
			this.ClearGroup = true;
		}

		/// <summary>
		/// The loaded font program.
		/// </summary>
		internal SharedFontProgram RebuildTreeNode { get; set; }

		/// <summary>
		/// Descriptor /Flags (bit value 4: symbolic).
		/// </summary>
		internal int PublishDevice { get; set; }

		/// <summary>
		/// Descriptor /ItalicAngle.
		/// </summary>
		internal double Uncheck { get; set; }

		/// <summary>
		/// Descriptor /Ascent.
		/// </summary>
		internal double ListDevice { get; set; }

		/// <summary>
		/// Descriptor /Descent.
		/// </summary>
		internal double AttachStub { get; set; }

		/// <summary>
		/// Descriptor /CapHeight.
		/// </summary>
		internal double HideServer { get; set; }

		/// <summary>
		/// Descriptor /XHeight.
		/// </summary>
		internal double ViewAssistant { get; set; }

		/// <summary>
		/// Descriptor /MissingWidth.
		/// </summary>
		internal double BuildControl { get; set; }

		/// <summary>
		/// True when the program is the one embedded in the PDF.
		/// </summary>
		internal bool SearchView { get; set; }

		/// <summary>
		/// Glyph ID for each code (simple fonts) or CID (CIDToGIDMap); null means the CID is the
		/// glyph ID.
		/// </summary>
		internal ushort[] OpenDialog { get; set; }

		/// <summary>
		/// CMap turning the bytes of a string into codes and CIDs.
		/// </summary>
		internal CMap SearchSymbol { get; set; }

		/// <summary>
		/// CID-to-Unicode CMap of the character collection, used when a substitute program is
		/// looked up by Unicode.
		/// </summary>
		internal CMap FormatEditor { get; set; }

		/// <summary>
		/// True for horizontal writing.
		/// </summary>
		internal bool ClearGroup { get; set; }

		/// <summary>
		/// Default width as a first, last, width triple.
		/// </summary>
		internal ushort[] EnableFunction { get; set; }

		/// <summary>
		/// Widths as first, last, width triples sorted by first code.
		/// </summary>
		internal int[] ClearBookmark { get; set; }

		/// <summary>
		/// Glyph ID of a CID.
		/// </summary>
		internal int SearchForm(int cid)
		{
			if (this.OpenDialog != null)
			{
				return (cid >= 0 && cid < this.OpenDialog.Length) ? this.OpenDialog[cid] : 0;
			}

			if (this.FormatEditor != null && this.RebuildTreeNode != null && this.RebuildTreeNode.NavigateMemory != null)
			{
				int[] unicode = new int[8];
				if (this.FormatEditor.Map(cid, unicode) > 0)
				{
					return this.RebuildTreeNode.NavigateMemory.RebuildMenu(unicode[0]);
				}
				return 0;
			}

			return cid;
		}

		/// <summary>
		/// Writes the metrics of a CID into metrics; slot 2 receives the advance width in
		/// thousandths of the font size.
		/// </summary>
		internal void DetachWindow(int cid, double[] metrics)
		{
			int width = this.EnableFunction[2];
			int[] ranges = this.ClearBookmark;
			if (ranges != null)
			{
				for (int i = 0; i + 2 < ranges.Length; i += 3)
				{
					if (cid >= ranges[i] && cid <= ranges[i + 1])
					{
						width = ranges[i + 2];
						break;
					}
				}
			}
			metrics[2] = width;
		}
	}
}
