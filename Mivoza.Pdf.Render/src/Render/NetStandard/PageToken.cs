namespace Mivoza.Pdf.Render.NetStandard
{
	internal class PageToken
	{
		internal double variableToken;

		internal double rootSession;

		internal int userDataLength;

		internal PageToken()
		{
		}

		/// <summary>
		/// When no flag is given it is 0, the value PathCommands.SortTextFile tests for.
		/// </summary>
		internal PageToken(double variableToken, double rootSession, int userDataLength = 0)
		{
			this.variableToken = variableToken;
			this.rootSession = rootSession;
			this.userDataLength = userDataLength;
		}
	}
}
