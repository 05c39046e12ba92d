/*
 * Declares the POST request that sends a sample e-mail to test a mail configuration, and its
 * status-only response. The request can carry a dvMailConfiguration to test, or it can set
 * UseStoredMailConfiguration instead; ToAddress names the recipient.
 */
namespace cyravik.Contract.Operations.Configuration
{
    using ServiceStack;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using cyravik.Contract;
    using cyravik.Contract.Common;
    using cyravik.Contract.Dto;
    using cyravik.Contract.Interfaces;
    using System;
    
    
    [Description("Tests a dvMailConfiguration by sending a sample e-mail")]
    [Route("/admin_sendtestemail", "POST")]
    [DataContract()]
    public class Admin_SendTestEMail : IRequiresDvSession
    {
        
        [DataMember(Order=10)]
        public dvMailConfiguration MailConfigurationForTest { get; set; }
        
        /// <summary>
        /// This defaults to false, so a caller that wants the stored settings must set it
        /// explicitly.
        /// </summary>
        [DataMember(Order=11)]
        public bool UseStoredMailConfiguration { get; set; }
        
        [DataMember(Order=20)]
        public string ToAddress { get; set; }
        
        [DataMember(Order=1)]
        public System.Guid SessionGuid { get; set; }
    }
    
    [DataContract()]
    public class Admin_SendTestEMailResponse : IHasResponseStatus
    {
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
