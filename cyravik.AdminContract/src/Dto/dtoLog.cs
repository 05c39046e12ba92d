/*
 * Describes one log entry by name, date and file string, serialized in member order 10 to 12.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoLog
    {
        [DataMember(Order = 10)]
        public string LogName { get; set; }

        [DataMember(Order = 11)]
        public DateTime LogDate { get; set; }

        [DataMember(Order = 12)]
        public string LogFile { get; set; }
    }
}
