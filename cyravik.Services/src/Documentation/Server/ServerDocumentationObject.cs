/*
 * Root object of the generated server documentation, with the head string ServerConfiguration and
 * three top-level indexed regions for license information, object types and registered systems.
 * Each registered system is a ServerDocumentationSystemConfiguration with its own regions.
 */
namespace cyravik.Services.Documentation.Server
{
    using System.Collections.Generic;
    using cyravik.Contract.Documentation;
    using cyravik.Contract.Dto;

    [DocumentationHead(DocumentationHeadString = "ServerConfiguration")]
    [DocumentationRegion( ID = 1, TopLevel = true, CreateIndex = true, Title = "LicenseInformation")]
    [DocumentationRegion( ID = 2, TopLevel = true, CreateIndex = true, Title = "Objecttypes")]
    [DocumentationRegion( ID = 3, TopLevel = true, CreateIndex = true, Title = "RegistredSystems")]
    public class ServerDocumentationObject
    {
        [Documentation(DocumentationHideList = true, Region =1)]
        public ServerDocumentationLicenseInformation currentLicenseInformation { get; set; }

        [Documentation(DocumentationHideList = true, Region = 2)]
        public List<ServerDocumentationObjecttypes> currentObjecttypes { get; set; }

        /// <summary>
        /// Unlike the other two properties, this one is also marked as a Header.
        /// </summary>
        [Documentation(ContentType = DocumentationContentType.Header, DocumentationHideList = true, Region = 3)]
        public List<ServerDocumentationSystemConfiguration> currentSystemConfiguration { get; set; }
    }
}
