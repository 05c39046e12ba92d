/*
 * Text variant of dtoExtendedattributes: it overrides Object and Objecttypedefinition to give them
 * DataMember orders 1 and 2, and adds a Value string at order 3.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// cyravik.iX - Server Web Api
	/// </summary>

	[DataContract]
    public class dtoExtendedtextattributes : dtoExtendedattributes
    {
        public dtoExtendedtextattributes()
        {
        }

        #region properties
        [DataMember(Order = 1)]
        public override int Object { get; set; }

        [DataMember(Order = 2)]
        public override int Objecttypedefinition { get; set; }

        [DataMember(Order = 3)]
        public string Value { get; set; }
        #endregion
    }
}
