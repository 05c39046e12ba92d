namespace Org.Mentalis.Multimedia
{
	/// <summary>
	/// Provides control over a Sound file.
	/// </summary>
	public class SoundFile : MediaFile
	{
		/// <summary>
		/// Initializes a new instance of the SoundFile class.
		/// </summary>
		/// <param name="file">The name of the file to access.</param>
		public SoundFile(string file) : base(file)
		{
			// Positions and lengths for sound files are given in milliseconds.
			TimeFormat = "milliseconds";
		}
		/// <summary>
		/// Gets the command used to open the media file.
		/// </summary>
		/// <returns>The command that should be used to open the media file.</returns>
		protected override string GetOpenString() 
		{
			// The file is opened with the MPEGVideo device type, under this instance's alias.
			return "OPEN \"" + File + "\" TYPE MPEGVideo ALIAS " + Alias ;						
		}
	}
}
