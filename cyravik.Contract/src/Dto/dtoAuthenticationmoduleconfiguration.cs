/*
 * Data contract for one authentication module configuration: its numeric id, the system it belongs
 * to by reference, alias and name, the module class, name and description, a configuration string,
 * activity and position numbers, two login flags and allowed and blocked network lists. Every
 * property carries a DataMember order for serialization and a Documentation attribute marking it
 * as Helvetica text in a table.
 */
using System;
using System.Runtime.Serialization;

using cyravik.Contract.Documentation;

namespace cyravik.Contract.Dto
{
	/// <summary>
	/// cyravik.iX - Server Web Api
	/// </summary>

    [DataContract]
    public class dtoAuthenticationmoduleconfiguration 
    {
        #region properties
        /// <summary>
        /// Every property in this class repeats the same Documentation settings; only
        /// Authenticationmodulename differs, by adding HeadIndex.
        /// </summary>
        [DataMember(Order = 10)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public int Configurationid { get; set; }

        [DataMember(Order = 11)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public int Systemreference { get; set; }

        [DataMember(Order = 12)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public string Systemalias { get; set; }

        [DataMember(Order = 13)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public string Systemname { get; set; }

        [DataMember(Order = 14)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public string Authenticationmoduleclass { get; set; }

        /// <summary>
        /// This is the only member with HeadIndex = true, so it is the one entry the Documentation
        /// attribute flags as the head index.
        /// </summary>
        [DataMember(Order = 15)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text, HeadIndex = true)]
        public string Authenticationmodulename { get; set; }

        [DataMember(Order = 16)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public string Authenticationmoduledescription { get; set; }

        /// <summary>
        /// Configuration is an opaque string here; nothing in this class parses or validates it.
        /// </summary>
        [DataMember(Order = 17)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public string Configuration { get; set; }

        /// <summary>
        /// Isactive is an int rather than a bool, unlike the two flags below, and nothing here
        /// limits it, so any integer can arrive.
        /// </summary>
        [DataMember(Order = 18)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public int Isactive { get; set; }

        [DataMember(Order = 19)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public int Position { get; set; }

        [DataMember(Order = 20)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public bool ShowInLoginScreen { get; set; }

        [DataMember(Order = 21)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public bool CanChangePassword { get; set; }

        /// <summary>
        /// Order jumps from 21 to 30, but the serializer only uses relative order, so the network
        /// lists still directly follow CanChangePassword.
        /// </summary>
        [DataMember(Order = 30)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public string Allowednetworks { get; set; }

        [DataMember(Order = 31)]
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public string Blockednetworks { get; set; }
        #endregion
    }
}
