/*
 * Groups the values needed to reach a mailbox folder through Azure: an application client ID, a
 * client secret, a tenant ID, a mailbox user ID and a folder name. All are plain strings with no
 * validation or defaults, so each is null until set.
 */
using System;
using cyravik.Contract.Documentation;

namespace cyravik.Contract.Configuration.AutoProfiler
{
    public class AzureMailSettings
    {
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public string AzureApplicationClientId { get; set; }


        /// <summary>
        /// AzureClientSecret is the only property here whose attribute sets CensorValue = true.
        /// </summary>
        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text, CensorValue = true)]
        public string AzureClientSecret { get; set; }


        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public string AzureTenantId { get; set; }


        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public string AzureMailboxUserId { get; set; }


        [Documentation(ContentType = DocumentationContentType.Table, Font = DocumentationFont.Helvetica, ValueType = DocumentationValueType.Text)]
        public string AzureMailboxFolderName { get; set; }
    }
}
