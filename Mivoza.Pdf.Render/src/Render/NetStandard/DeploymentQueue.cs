namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// DeploymentQueue.cs
	///
	/// Represents a point with flags.
	/// </summary>
	/// <exclude />
	internal class DeploymentQueue
	{
		#region Constructors

		/// <summary>
		/// Both constructors are private, so only this class can create instances. Flags defaults
		/// to 0.
		/// </summary>
		private DeploymentQueue()
		{
		}

		private DeploymentQueue(float x, float y, int flags = 0)
		{
			X = x;
			Y = y;
			Flags = flags;
		}

		#endregion


		#region Instance Data

		internal float X;

		internal float Y;

		internal int Flags;

		#endregion
	}
}
