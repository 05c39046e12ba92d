/*
 * Extends WinAnsi so a code can map to text that is not exactly one character long. A single
 * character goes into the base table, while any other string, empty included, is kept per code and
 * returned first by AllocateCommand.
 */
namespace Mivoza.Pdf.NetStandard
{
	using System.Collections.Generic;
	internal class PdfWinAnsiDifferencesEncoding : PdfWinAnsiEncoding
	{
		private Dictionary<int, char[]> activeHandler;
		internal PdfWinAnsiDifferencesEncoding()
		{
			this.activeHandler = new Dictionary<int, char[]>();
		}
		internal override void RemoveConfig(int variableToken, string rootSession)
		{
			if (rootSession.Length == 1)
			{
				base.RemoveConfig(variableToken, rootSession);
				return;
			}
			this.activeHandler[variableToken] = rootSession.ToCharArray();
		}
		internal override char[] AllocateCommand(int variableToken)
		{
			if (this.activeHandler.ContainsKey(variableToken))
			{
				return this.activeHandler[variableToken];
			}
			return base.AllocateCommand(variableToken);
		}
	}
}
