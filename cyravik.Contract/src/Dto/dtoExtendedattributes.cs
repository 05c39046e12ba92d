using System;
using System.Runtime.Serialization;
using cyravik.Contract.Common;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// Base Dto class for extended attributes derived classes
    /// </summary>
    [DataContract]
    public abstract class dtoExtendedattributes
    {
        /// <summary>
        /// Returns or sets the object key attribute.
        /// </summary>
        [DataMember(Order = 1)]
        public abstract int Object { get; set; }

        /// <summary>
        /// Both base members are abstract, so each derived class must override them and repeat
        /// their DataMember attributes.
        /// </summary>
        [DataMember(Order = 2)]
        public abstract int Objecttypedefinition { get; set; }
    }

    /// <summary>
    /// Dto class for extended attributes holding bool attributes
    /// </summary>
    [DataContract]
    public class dtoExtendedboolattributes : dtoExtendedattributes
    {
        /// <summary>
        /// The overrides keep Order 1 and 2 from the base so that every attribute kind puts Object
        /// and Objecttypedefinition in the same place on the wire.
        /// </summary>
        [DataMember(Order = 1)]
        public override int Object { get; set; }
        [DataMember(Order = 2)]
        public override int Objecttypedefinition { get; set; }
        /// <summary>
        /// Value is nullable, so an attribute without a stored value is sent as null rather than
        /// false.
        /// </summary>
        [DataMember(Order = 3)]
        public Nullable<bool> Value { get; set; }
    }

    /// <summary>
    /// Dto class for extended attributes holding currency attributes
    /// </summary>
    [DataContract]
    public class dtoExtendedcurrencyattributes : dtoExtendedattributes
    {
        [DataMember(Order = 1)]
        public override int Object { get; set; }
        [DataMember(Order = 2)]
        public override int Objecttypedefinition { get; set; }
        /// <summary>
        /// The currency value is a double, so amounts are subject to binary floating-point
        /// rounding, for example 0.1 + 0.2 giving 0.30000000000000004.
        /// </summary>
        [DataMember(Order = 3)]
        public Nullable<double> Value { get; set; }
    }

    /// <summary>
    /// Dto class for extended attributes holding datetime attributes
    /// </summary>
    [DataContract]
    public class dtoExtendeddatetimeattributes : dtoExtendedattributes
    {
        [DataMember(Order = 1)]
        public override int Object { get; set; }
        [DataMember(Order = 2)]
        public override int Objecttypedefinition { get; set; }
        /// <summary>
        /// A null Value means no date is stored, unlike the non-nullable dates on the other
        /// contracts.
        /// </summary>
        [DataMember(Order = 3)]
        public Nullable<DateTime> Value { get; set; }
    }

    /// <summary>
    /// Dto class for extended attributes holding int attributes
    /// </summary>
    [DataContract]
    public class dtoExtendednumericattributes : dtoExtendedattributes
    {
        [DataMember(Order = 1)]
        public override int Object { get; set; }
        [DataMember(Order = 2)]
        public override int Objecttypedefinition { get; set; }
        /// <summary>
        /// This numeric attribute holds only integers, so fractional values cannot be represented
        /// here.
        /// </summary>
        [DataMember(Order = 3)]
        public Nullable<int> Value { get; set; }
    }

    /// <summary>
    /// Dto class for extended attributes holding string attributes
    /// </summary>
    [DataContract]
    public class dtoExtendedstringattributes : dtoExtendedattributes
    {
        [DataMember(Order = 1)]
        public override int Object { get; set; }
        [DataMember(Order = 2)]
        public override int Objecttypedefinition { get; set; }
        /// <summary>
        /// String values are nullable by reference, so null and an empty string remain distinct
        /// values.
        /// </summary>
        [DataMember(Order = 3)]
        public string Value { get; set; }
    }
}
