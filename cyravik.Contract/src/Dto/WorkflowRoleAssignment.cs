/*
 * Data contract pairing a user or group object with a workflow role name and an integer Assigned
 * value, serialized in Order 10 to 12.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// cyravik.iX - Server Web Api
	/// </summary>

	[DataContract]
    public class WorkflowRoleAssignment
    {
        #region properties
        [DataMember(Order = 10)]
        public dtoObjectsBase User { get; set; }

        [DataMember(Order = 11)]
        public string Role { get; set; }

        [DataMember(Order = 12)]
        public int Assigned { get; set; }
        #endregion
    }
}
