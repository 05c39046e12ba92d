/*
 * Describes one registered system as a flat data contract: identity and naming, remote host
 * settings, file, import and log store addresses, references to admin groups, and mail, culture,
 * signature and branding settings. All members are plain properties with no behaviour, so nothing
 * in this type checks ranges, formats or whether related fields agree.
 */
using ServiceStack;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace cyravik.Contract.Dto
{
    [DataContract]
    public class dtoRegisteredsystems
    {
        [DataMember(Order = 1)]
        public int Systemreferenceid { get; set; }

        [DataMember(Order = 2)]
        public string Systemname { get; set; }

        /// <summary>
        /// Systemguid is a string, not a Guid, so its format is not checked when the contract is
        /// deserialized.
        /// </summary>
        [DataMember(Order = 3)]
        public string Systemguid { get; set; }

        /// <summary>
        /// IsRemote is an int rather than a bool, so the contract accepts any integer here;
        /// Remotehost and Remoteport are separate members with no check that they are filled
        /// together.
        /// </summary>
        [DataMember(Order = 4)]
        public int IsRemote { get; set; }

        [DataMember(Order = 5)]
        public string Remotehost { get; set; }

        [DataMember(Order = 6)]
        public int Remoteport { get; set; }

        [DataMember(Order = 7)]
        public int Systemstatus { get; set; }

        [DataMember(Order = 8)]
        public int Admingroup { get; set; }

        [DataMember(Order = 9)]
        public string Filestoreaddress { get; set; }

        [DataMember(Order = 10)]
        public string Importstoreaddress { get; set; }

        [DataMember(Order = 11)]
        public int Importgroup { get; set; }

        [DataMember(Order = 12)]
        public string Systemalias { get; set; }

        [DataMember(Order = 13)]
        public int Deleteadmingroup { get; set; }

        [DataMember(Order = 14)]
        public int Deletemode { get; set; }

        [DataMember(Order = 15)]
        public int Workflowadmingroup { get; set; }

        [DataMember(Order = 16)]
        public string Mailconfiguration { get; set; }

        [DataMember(Order = 17)]
        public string Defaultpassword { get; set; }

        [DataMember(Order = 18)]
        public int Mailnewuserpassword { get; set; }

        [DataMember(Order = 19)]
        public string Defaultculture { get; set; }

        [DataMember(Order = 20)]
        public string Signatureconfig { get; set; }

        [DataMember(Order = 21)]
        public int Crypttype { get; set; }

        [DataMember(Order = 22)]
        public int Constraintsadmingroup { get; set; }

        [DataMember(Order = 23)]
        public int Rightsadmingroup { get; set; }

        [DataMember(Order = 24)]
        public int Workflowrolesadmingroup { get; set; }

        [DataMember(Order = 25)]
        public int Externalusergroup { get; set; }

        [DataMember(Order = 26)]
        public string Systemurl { get; set; }

        [DataMember(Order = 27)]
        public string Objectlogdbaddress { get; set; }

        [DataMember(Order = 28)]
        public string Importlogdbaddress { get; set; }

        [DataMember(Order = 29)]
        public string Primarycolor { get; set; }

        [DataMember(Order = 30)]
        public string Secondarycolor { get; set; }

	    /// <summary>
	    /// The logo images use orders 50 to 53, after the settings at 1 to 30; the
	    /// DataContractSerializer sorts members by Order, so the logos are written last, each byte
	    /// array as base64, and a null array is sent as a nil element.
	    /// </summary>
	    [DataMember(Order = 50)]
		public byte[] Logosmall { get; set; }

		[DataMember(Order = 51)]
		public byte[] Logomedium { get; set; }

	    [DataMember(Order = 52)]
		public byte[] Logolarge { get; set; }
	    
		[DataMember(Order = 53)]
		public byte[] Logoxlarge { get; set; }
	}
}
