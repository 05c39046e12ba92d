/*
 * Describes license data for documentation: a summary of license counts plus a list of individual
 * licenses, each listing its own positions. BusinessDocumentation walks this as nested nodes.
 * Ints, strings and bools become simple values, and the two List<> properties go through its list
 * branch, giving one child node per license and one per position. The Category values on some
 * attributes pass into the format unchanged.
 */
using cyravik.Contract.Documentation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace cyravik.Services.Documentation.Server
{
    public class ServerDocumentationLicenseInformation
    {

        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 7)]
        public int TotalLicense { get; set; }


        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 8)]
        public int ServerLicenseCount { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 12)]
        public int ClientLicenseCount { get; set; }
       
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 10)]
        public int SystemLicenseCount { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 12)]
        public int WorkflowServerLicenseCount { get; set; }

        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 12)]
        public int WorkflowLicenseCount { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 12)]
        public int LookUpLicenseCount { get; set; }


        /// <summary>
        /// This list has no DocumentationAttribute, so the parser formats it with its default
        /// attribute: List content, blue, size 30, Region 0.
        /// </summary>
        public List<ServerDocumentationLicenses> Licenses { get; set; }
    }


    public class ServerDocumentationLicenses
    {
        /// <summary>
        /// Head property with SubIndex set; it carries no license data and is recorded as null
        /// unless it is assigned.
        /// </summary>
        [DocumentationAttribute(ContentType = DocumentationContentType.TextListHead, ValueType = DocumentationValueType.Text, SubIndex =true)]
        [DataMember(Order = 3)]
        public string RegionHead { get; set; }
        

        /// <summary>
        /// Category is set only here and on LicenseHolderName; every other property in this class
        /// carries none.
        /// </summary>
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text, Category = "GeneralInformation")]
        [DataMember(Order = 1)]
        public string ProductType { get; set; }

        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 2)]
        public string ProductName { get; set; }


        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 3)]
        public string ContractNumber { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]

        [DataMember(Order = 4)]
        public bool IsActivated { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 5)]
        public bool IsValid { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 6)]
        public int NeedsReactivationInDays { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 12)]
        public string LicenseGuid { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 13)]
        public string ReferenceSign { get; set; }


        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text, Category = "LicenseHolder")]
        [DataMember(Order = 7)]
        public string LicenseHolderName { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 8)]
        public string LicenseHolderStreet { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 9)]
        public string LicenseHolderZipCode { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 10)]
        public string LicenseHolderCity { get; set; }
        [DocumentationAttribute(ContentType = DocumentationContentType.TextList, ValueType = DocumentationValueType.Text)]
        [DataMember(Order = 11)]
        public string LicenseHolderCountry { get; set; }


        /// <summary>
        /// Each license's positions are parsed as child nodes of that license's node, one per
        /// ServerDocumentationLicensePositions element.
        /// </summary>
        [DocumentationAttribute(DocumentationHideList = true)]
        [DataMember(Order = 14)]
        public List<ServerDocumentationLicensePositions> LicensePositions { get; set; }

    }
}
