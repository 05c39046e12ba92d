/*
 * Describes one field of a contract object, usable both as an attribute and as a serialized data
 * contract: display and lookup metadata plus a value held in whichever typed slot the FieldType
 * code selects ("S" string, "D" date-time, "B" bool, "N" integer, "C" currency). The
 * value-comparing Equals overload, OverwriteValue, HasNullValue, FieldValue and
 * FormattedValueString all branch on that code. A property whose FieldType matches none of the
 * codes is never value-equal, never takes a new value and never reports null. Equals(object) and
 * GetHashCode instead identify a property by FieldName alone.
 */
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Common
{
    [DataContract]
    public class dvObjectProperty : System.Attribute
    {
        /// <summary>
        /// Order values fix each member's position in the serialized contract; they are not
        /// contiguous, so a new member needs an unused number.
        /// </summary>
        [DataMember(Order = 10)]
        public int FieldId { get; set; }
        [DataMember(Order = 11)]
        public string FieldName { get; set; }
        [DataMember(Order = 12)]
        public string FieldPrompt { get; set; }
        [DataMember(Order = 13)]
        public string FieldFormat { get; set; }
        [DataMember(Order = 14)]
        public string FieldDescription { get; set; }
        /// <summary>
        /// Order 26 puts this member after ClearBeforeShow in the serialized stream, not next to
        /// FieldDescription.
        /// </summary>
        [DataMember(Order = 26)]
        public string FieldDocumentation { get; set; }
        /// <summary>
        /// The one-letter code chooses the value slot and the branch of every type switch below;
        /// matching is exact and case-sensitive.
        /// </summary>
        [DataMember(Order = 15)]
        public string FieldType { get; set; }
        [DataMember(Order = 16)]
        public bool MultiLine { get; set; }

        // value of the contract field
        [DataMember(Order = 50)]
        public string FieldValueString { get; set; }
        /// <summary>
        /// A null in any of these nullable slots means no value, which is what HasNullValue
        /// reports.
        /// </summary>
        [DataMember(Order = 51)]
        public DateTime? FieldValueDateTime { get; set; }
        [DataMember(Order = 52)]
        public int? FieldValueNumeric { get; set; }
        [DataMember(Order = 53)]
        public bool? FieldValueBool { get; set; }
        [DataMember(Order = 54)]
        public double? FieldValueCurrency { get; set; }

        [DataMember(Order = 17)]
        public int Position { get; set; }
        [DataMember(Order = 18)]
        public string Category { get; set; }
        [DataMember(Order = 19)]
        public bool Required { get; set; }
        [DataMember(Order = 20)]
        public bool LookupValuesOnly { get; set; }
        [DataMember(Order = 21)]
        public string[] LookupValues { get; set; }
        [DataMember(Order = 22)]
        public bool ReadOnly { get; set; }
        [DataMember(Order = 23)]
        public bool Visible { get; set; }
        [DataMember(Order = 24)]
        public bool IsListType { get; set; }
        [DataMember(Order = 25)]
        public bool ClearBeforeShow { get; set; }
        [DataMember(Order = 27)]
        public dvFieldLookupType FieldLookupType { get; set; }
        [DataMember(Order = 28)]
        public string[] FieldLookupFilter { get; set; }
        [DataMember(Order = 29)]
        public string FieldLookupPluginName { get; set; }
        [DataMember(Order = 30)]
        public string FieldLookupValueMapping { get; set; }
        [DataMember(Order = 31)]
        public string FieldLookupPluginFilter { get; set; }
        [DataMember(Order = 32)]
        public string FieldLookupPluginListener { get; set; }
        [DataMember(Order = 33)]
        public bool Masked { get; set; }

        /// <summary>
        /// Equals, OverwriteValue and HasNullValue work only on the single-value slots above; Copy
        /// passes these arrays to the copy by reference, so both share them.
        /// </summary>
        [DataMember(Order = 60)]
        public string[] ListValuesString { get; set; }       //string
        [DataMember(Order = 61)]
        public DateTime?[] ListValuesDateTime { get; set; }     //date-time
        [DataMember(Order = 62)]
        public int?[] ListValuesNumeric { get; set; }        //integer
        [DataMember(Order = 63)]
        public bool?[] ListValuesBool { get; set; }       //boolean
        [DataMember(Order = 64)]
        public double?[] ListValuesCurrency { get; set; }              // currency

        [DataMember(Order = 65)]
        public string[] CustomFunctions { get; set; }

        [DataMember(Order = 66)]
        public string CustomRenderer { get; set; }

        /// <summary>
        /// Set by OverwriteValue when a value changes; nothing in this class clears it.
        /// </summary>
        [DataMember(Order = 99)]
        public bool Dirty { get; set; }

        /// <summary>
        /// Compares FieldId, then only the value slot named by this instance's FieldType; the other
        /// property's FieldType, FieldName and metadata are not checked. An argument statically
        /// typed as dvObjectProperty selects this overload rather than Equals(object).
        /// </summary>
        public bool Equals(dvObjectProperty other)
        {
            bool ret = false;
            if (other == null)
            {
                ret = false;
            }
            else
            {
                if (FieldId == other.FieldId)
                {
                    switch (this.FieldType)
                    {
                        case "S":
                            ret = (FieldValueString == other.FieldValueString);
                            break;
                        case "D":
                            // Two empty dates are equal, one empty and one set are not, and
                            // otherwise the DateTime values decide.
                            ret = (FieldValueDateTime.HasValue == other.FieldValueDateTime.HasValue) ?
                                (!FieldValueDateTime.HasValue ? true : FieldValueDateTime.Value == other.FieldValueDateTime.Value) : false;
                            break;
                        case "B":
                            // GetValueOrDefault alone would treat null and false as equal, so
                            // HasValue must also match: null against false gives true & false,
                            // which is false.
                            ret = (FieldValueBool.GetValueOrDefault() == other.FieldValueBool.GetValueOrDefault())
                                & (FieldValueBool.HasValue == other.FieldValueBool.HasValue);
                            break;
                        case "N":
                            ret = (FieldValueNumeric.GetValueOrDefault() == other.FieldValueNumeric.GetValueOrDefault())
                                & (FieldValueNumeric.HasValue == other.FieldValueNumeric.HasValue);
                            break;
                        case "C":
                            ret = (FieldValueCurrency.GetValueOrDefault() == other.FieldValueCurrency.GetValueOrDefault())
                                & (FieldValueCurrency.HasValue == other.FieldValueCurrency.HasValue);
                            break;
                        // Any unrecognized code, including a null FieldType, makes the property
                        // unequal even to an exact copy of itself.
                        default:
                            return false;
                    }
                }
                else { ret = false; }
            }
            return ret;
        }

        /// <summary>
        /// Copies the slot for this FieldType from the other property when both share a FieldId and
        /// their values differ; metadata and the other slots stay untouched.
        /// </summary>
        public bool OverwriteValue(dvObjectProperty other)
        {
            bool _retValue = false;

            if (other != null && other.FieldId == FieldId)
            {
                // Skipping equal values keeps Dirty from being set when nothing changes.
                if (!(Equals(other)))
                {
                    switch (this.FieldType)
                    {
                        case "S":
                            this.FieldValueString = other.FieldValueString;
                            _retValue = true;
                            break;
                        case "D":
                            this.FieldValueDateTime = other.FieldValueDateTime;
                            _retValue = true;
                            break;
                        case "B":
                            this.FieldValueBool = other.FieldValueBool;
                            _retValue = true;
                            break;
                        case "N":
                            this.FieldValueNumeric = other.FieldValueNumeric;
                            _retValue = true;
                            break;
                        case "C":
                            this.FieldValueCurrency = other.FieldValueCurrency;
                            _retValue = true;
                            break;
                        default:
                            _retValue = false;
                            break;
                    }
                }
            }
            // Returns the accumulated Dirty flag rather than this call's result. A property that
            // is already dirty returns true even when nothing was copied, and a false result never
            // clears the flag.
            return Dirty |= _retValue;
        }

        /// <summary>
        /// An empty string still counts as a value, and an unknown type code reports false.
        /// </summary>
        public bool HasNullValue()
        {
            bool _retValue = false;
            switch (FieldType)
            {
                case "S":
                    _retValue = (FieldValueString == null);
                    break;
                case "D":
                    _retValue = !FieldValueDateTime.HasValue;
                    break;
                case "B":
                    _retValue = !FieldValueBool.HasValue;
                    break;
                case "N":
                    _retValue = !FieldValueNumeric.HasValue;
                    break;
                case "C":
                    _retValue = !FieldValueCurrency.HasValue;
                    break;
                default:
                    _retValue = false;
                    break;
            }
            return _retValue;
        }

        /// <summary>
        /// Shallow copy: LookupValues, CustomFunctions and the ListValues arrays are shared with
        /// the original, and Dirty carries over. FieldDocumentation, Masked, FieldLookupFilter,
        /// FieldLookupPluginName, FieldLookupValueMapping, FieldLookupPluginFilter and
        /// FieldLookupPluginListener are not assigned, so the copy holds their defaults.
        /// </summary>
        public dvObjectProperty Copy()
        {
            return new dvObjectProperty
            {
                Category = this.Category,
                ClearBeforeShow = this.ClearBeforeShow,
                Dirty = this.Dirty,
                FieldDescription = this.FieldDescription,
                FieldFormat = this.FieldFormat,
                FieldId = this.FieldId,
                FieldLookupType = this.FieldLookupType,
                FieldName = this.FieldName,
                FieldPrompt = this.FieldPrompt,
                FieldType = this.FieldType,
                FieldValueBool = this.FieldValueBool,
                FieldValueCurrency = this.FieldValueCurrency,
                FieldValueDateTime = this.FieldValueDateTime,
                FieldValueNumeric = this.FieldValueNumeric,
                FieldValueString = this.FieldValueString,
                IsListType = this.IsListType,
                ListValuesDateTime = this.ListValuesDateTime,
                ListValuesBool = this.ListValuesBool,
                ListValuesCurrency = this.ListValuesCurrency,
                ListValuesNumeric = this.ListValuesNumeric,
                ListValuesString = this.ListValuesString,
                LookupValues = this.LookupValues,
                LookupValuesOnly = this.LookupValuesOnly,
                MultiLine = this.MultiLine,
                Position = this.Position,
                ReadOnly = this.ReadOnly,
                Required = this.Required,
                Visible = this.Visible,
                CustomFunctions = this.CustomFunctions,
                CustomRenderer = this.CustomRenderer,
            };

        }

        /// <summary>
        /// return formatted value of the field value; for BOOL, CURRENCY, DATE and INTEGER use format ; for string it returns the string
        /// </summary>
        public string FormattedValueString
        {
            get
            {
                // Values are rendered with plain ToString under the current culture, and
                // FieldFormat is not applied, so a currency of 1.5 gives "1.5" or "1,5" depending
                // on culture.
                var _val = "";

                if (this.FieldType == "B")
                {
                    _val = (FieldValueBool.HasValue) ? FieldValueBool.ToString() : "";
                }
                else if (this.FieldType == "C")
                {
                    _val = (FieldValueCurrency.HasValue) ? FieldValueCurrency.ToString() : "";
                }
                else if (this.FieldType == "D")
                {
                    _val = (FieldValueDateTime.HasValue) ? FieldValueDateTime.ToString() : "";
                }
                else if (this.FieldType == "N")
                {
                    _val = (FieldValueNumeric.HasValue) ? FieldValueNumeric.ToString() : "";
                }
                else
                {
                    // Any code other than B, C, D or N, including "S" and unknown codes, returns
                    // FieldValueString as it is. That can be null, whereas the other branches
                    // return an empty string.
                    _val = FieldValueString;
                }

                return _val;
            }
        }

        /// <summary>
        /// return the field value based upon the correct type; for string type it returns null if no value is set
        /// </summary>
        /// <returns>FieldValueString for any other FieldType; FieldValueBool for type 'B'; FieldValueCurrency for type 'C'; FieldValueDateTime for type 'D'; FieldValueNumeric for type 'N'</returns>
        public object FieldValue
        {
            // Each nullable slot is boxed to object, and an empty slot boxes to null, so callers
            // get null or a bool, double, DateTime, int or string.
            get
            {
                if (this.FieldType == "B")
                {
                    return FieldValueBool;
                }
                else if (this.FieldType == "C")
                {
                    return FieldValueCurrency;
                }
                else if (this.FieldType == "D")
                {
                    return FieldValueDateTime;
                }
                else if (this.FieldType == "N")
                {
                    return FieldValueNumeric;
                }
                else
                {
                    return FieldValueString; // return NULL for a string
                }
            }
        }

        /// <summary>
        /// Requires the exact runtime type and compares FieldName only, so two properties with the
        /// same name but different values count as equal, including in hashed collections.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Compares references, since the == operator is not overloaded for this class.
            if (this == obj) return true;
            if ((obj == null) || (obj.GetType() != this.GetType()))
                return false;
            dvObjectProperty o = (dvObjectProperty)obj;
            return o != null && FieldName == o.FieldName;
        }

        /// <summary>
        /// The hash depends only on FieldName, consistent with Equals(object), and a null name
        /// yields 0; the unchecked block lets the multiplication wrap on overflow instead of
        /// throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = 57;
                result = 27 * result * (this.FieldName != null ? this.FieldName.GetHashCode() : 0);
                return result;
            }
        }



    }
}
