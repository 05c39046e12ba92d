namespace cyravik.Contract
{
	/// <summary>
	/// Fixed DataMember positions. SessionGuid and ResponseStatus take Order 1, and the payload
	/// members of a request or response start at DataMemberStartPosition.
	/// </summary>
	public enum DataContractOrder
	{
		DataMemberStartPosition = 10
	}
}
