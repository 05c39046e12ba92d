/*
 * One sample taken at Time, holding a map from int keys to int values; a Dictionary cannot carry
 * the same key twice.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.AdminContract.Dto
{
    [DataContract]
    public class dtoPerformanceTimeValue
    {
        [DataMember(Order = 10)]
        public DateTime Time { get; set; }

        [DataMember(Order = 11)]
        public Dictionary<int, int> Values { get; set; }
    }
}
