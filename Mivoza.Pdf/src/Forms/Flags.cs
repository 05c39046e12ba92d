using System;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Bits of a field's /Ff entry.
	/// </summary>
	[Flags]
	internal enum Flags
	{
		ReadOnly = 1,
		Required = 1 << 1,
		NoExport = 1 << 2,
		ComboBoxEdit = 1 << 18,
		ComboBoxSort = 1 << 19,
		ComboBoxDontSpellCheck = 1 << 22,
		ComboBoxCommitOnChange = 1 << 26
	}
}
