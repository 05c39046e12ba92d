/*
 * Describes one sort criterion: which standard field to sort on and in which direction, defaulting
 * to Object_ID with no order.
 */
using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
    [DataContract]
    public class dvSort
    {
        public dvSort()
        {
            this.SortProperty = dvStandardField.Object_ID;
            this.SortOrder = dvSortOrder.NoOrder;
        }

        [DataMember(Order = 1)]
        public dvStandardField SortProperty { get; set; }
        [DataMember(Order = 2)]
        public dvSortOrder SortOrder { get; set; }
    }
}
