/*
 * Describes one task of a workflow template for documentation. The task name opens a table head
 * under "Task", followed by the display name, description, assignees, temporary and permanent
 * access rights, and transitions. Each kind of access right comes as a pair: a raw nullable int
 * marked AddToList and a translated string marked SplitString.
 */
using cyravik.Contract.Documentation;
using cyravik.Contract.WorkflowModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace cyravik.Services.Documentation.Server
{
    public class ServerDocumentationWorkflowTemplate
    {
        #region Task
        [DataMember(Order = 10)]
        [DocumentationAttribute(ContentType = DocumentationContentType.TableHead, HeadStringBeforeValue = "Task")]
        public string TaskTemplateName { get; set; }

        [DataMember(Order = 11)]
        [DocumentationAttribute()]
        public string TaskTemplateDisplayName { get; set; }

        [DataMember(Order = 12)]
        [DocumentationAttribute()]
        public string TaskTemplateDescription { get; set; }

        /// <summary>
        /// Roles, and users and groups, are each held as one string, not as a list.
        /// </summary>
        [DataMember(Order = 16)]
        [DocumentationAttribute()]
        public string TaskAssignedToRoles { get; set; }

        [DataMember(Order = 17)]
        [DocumentationAttribute()]
        public string TaskAssignedToUsersAndGroups { get; set; }

        /// <summary>
        /// Text form of TemporaryAccessRights, split as a string like the permanent counterpart at
        /// Order 27.
        /// </summary>
        [DataMember(Order = 25)]
        [DocumentationAttribute(SplitString = true)]
        public string TranslatedTemporaryAccessRights { get; set; }

        [DataMember(Order = 6)]
        [DocumentationAttribute(AddToList = true)]
        public int? TemporaryAccessRights { get; set; }

        [DataMember(Order = 27)]
        [DocumentationAttribute(SplitString = true)]
        public string TranslatedPermanentAccessRights { get; set; }

        [DataMember(Order = 28)]
        [DocumentationAttribute(AddToList = true)]
        public int? PermanentAccessRights { get; set; }

        /// <summary>
        /// A second table head, introducing the transitions, with LeftAlign set to 50.
        /// </summary>
        [DataMember(Order = 29)]
        [DocumentationAttribute(ContentType = DocumentationContentType.TableHead, LeftAlign = 50)]
        public string TitleHeadForTransition { get; set; }


        /// <summary>
        /// The transitions use the contract's TaskTransitionTemplate directly rather than a
        /// documentation record, and the list has DocumentationHideList set.
        /// </summary>
        [DataMember(Order = 18)]
        [DocumentationAttribute(DocumentationHideList = true)]
        public List<TaskTransitionTemplate> TaskTransitions { get; set; }

        #endregion
    }
}
