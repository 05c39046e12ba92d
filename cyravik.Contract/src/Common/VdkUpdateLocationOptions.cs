namespace cyravik.Contract.Common
{
	/// <summary>
	/// Update location setting of an object type (Objecttypes.Updateloctype). With NoLocationCheck
	/// (1, file-bound documents) matches on the update key fields are searched everywhere, not only
	/// within the object's parent; with Object (0) only within it.
	/// </summary>
	public enum VdkUpdateLocationOptions
	{
		Object = 0,
		NoLocationCheck = 1
	}
}
