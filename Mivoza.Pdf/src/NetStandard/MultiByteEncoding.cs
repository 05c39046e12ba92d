/*
 * Provides an encoding that maps nothing: every member gives the same empty result as the
 * PdfEncoding defaults, which is -1 for lookups, null for conversions and 0 for written bytes.
 */
namespace Mivoza.Pdf.NetStandard
{
	using Mivoza.Pdf.Core.Encodings;
	internal class MultiByteEncoding : PdfEncoding
	{
		public MultiByteEncoding()
		{
		}
		internal override void RemoveConfig(int variableToken, string rootSession)
		{
		}
		internal override int InsertGroup(char variableToken)
		{
			return -1;
		}
		internal override char[] AllocateCommand(int variableToken)
		{
			return null;
		}
		internal override byte[] DetachDatabase(string variableToken)
		{
			return null;
		}
		internal override int DetachDatabase(string variableToken, byte[] rootSession)
		{
			return 0;
		}
		internal override string HideOptions(byte[] variableToken, int rootSession, int userDataLength)
		{
			return null;
		}
	}
}
