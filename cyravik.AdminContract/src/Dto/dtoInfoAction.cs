/*
 * Declares a data contract that pairs an action name with an untyped payload object.
 */
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoInfoAction
    {
        [DataMember(Order = 10)]
        public string Action { get; set; }

        [DataMember(Order = 11)]
        public object Data { get; set; }
    }
}
