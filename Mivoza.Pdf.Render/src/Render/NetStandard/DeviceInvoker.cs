/*
 * Stores one path entry: an integer flag in variableToken and two coordinates in rootSession and
 * userDataLength. The three-argument constructor takes the coordinates first and the flag last.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal class DeviceInvoker
	{
		internal int variableToken;

		internal double rootSession;

		internal double userDataLength;

		internal DeviceInvoker()
		{
		}

		internal DeviceInvoker(DeviceInvoker variableToken)
		{
			this.variableToken = variableToken.variableToken;
			rootSession = variableToken.rootSession;
			userDataLength = variableToken.userDataLength;
		}

		internal DeviceInvoker(double variableToken, double rootSession, int userDataLength)
		{
			this.variableToken = userDataLength;
			this.rootSession = variableToken;
			this.userDataLength = rootSession;
		}
	}
}
