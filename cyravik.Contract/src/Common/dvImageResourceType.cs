namespace cyravik.Contract.Common
{
	/// <summary>
	/// Imageresources.Imagetype: icons, the one kind SetImageResourceEntry creates, with their
	/// fixed sizes per slot.
	/// </summary>
	public enum dvImageResourceType
	{
		IconResource = 1
	}
}
