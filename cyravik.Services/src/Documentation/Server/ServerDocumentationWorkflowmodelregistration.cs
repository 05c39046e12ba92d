/*
 * One registration of a workflow model as a table row. The region head names five columns, and the
 * five properties below fill them in order, ending with Objecttype, which is flagged LastItem.
 */
using System.Runtime.Serialization;
using cyravik.Contract.Documentation;
using cyravik.Contract.WorkflowModel;

namespace cyravik.Services.Documentation.Server
{
    public class ServerDocumentationWorkflowmodelregistration
    {
        /// <summary>
        /// The five column widths below add up to 95: 15 + 20 + 20 + 20 + 20.
        /// </summary>
        [DataMember(Order = 1)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, TableHeads = "RegistrationID,Startbyrole,Startbyuser,Startbygroup,Objecttypename", SubIndex = true)]
        public string RegionHead { get; set; }

        [DataMember(Order = 10)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 15)]
        public int Workflowmodelregistrationid { get; set; }

        [DataMember(Order = 12)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 20)]
        public string Startbyrole { get; set; }

        [DataMember(Order = 13)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 20)]
        public string Startbyuser { get; set; }

        [DataMember(Order = 14)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 20)]
        public string Startbygroup { get; set; }

        /// <summary>
        /// Sits under the "Objecttypename" head even though the property is named Objecttype.
        /// </summary>
        [DataMember(Order = 15)]
        [DocumentationAttribute(ContentType = DocumentationContentType.Table, ColumnWidth = 20, LastItem = true)]
        public string Objecttype { get; set; }

    }
}
