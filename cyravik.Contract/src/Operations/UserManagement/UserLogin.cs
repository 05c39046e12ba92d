namespace cyravik.Contract.Operations.UserManagement
{
    using ServiceStack;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using cyravik.Contract;
    using cyravik.Contract.Dto;
    using cyravik.Contract.Interfaces;
    using System;
    
    
    /// <summary>
    /// The only user-management request here that does not implement IRequiresDvSession, because it
    /// is the call that creates the session.
    /// </summary>
    [Description("Creates a new user session")]
    [Route("/userlogin", "GET,POST")]
    [DataContract()]
    public class UserLogin
    {
        /// <summary>
        /// Id from RegisteredSystem in order to connect to only the content of this system
        /// </summary>
        [DataMember(Order=10)]
        public int SystemReferenceId { get; set; }
        
        /// <summary>
        /// Credentials are sent in the request body; PerformIntegratedUserLogin switches to HTTP
        /// authentication instead of these fields.
        /// </summary>
        [DataMember(Order=11)]
        public string UserName { get; set; }
        
        [DataMember(Order=12)]
        public string UserPassword { get; set; }
        
        [DataMember(Order=13)]
        public string UserDomain { get; set; }
        
        /// <summary>
        /// Use http authentication for the user
        /// </summary>
        [DataMember(Order=14)]
        public bool PerformIntegratedUserLogin { get; set; }
        
        /// <summary>
        /// Selects which authentication module configuration handles the login;
        /// AuthenticationInformation carries that module's extra values.
        /// </summary>
        [DataMember(Order=15)]
        public int AuthenticationModuleConfigurationId { get; set; }

        /// <summary>
        /// If the authentication module requires some custom authentication information like the token for Office 365 (-> use SelfAuthenticatingAuthenticationModulePlugin)
        /// </summary>
        [DataMember(Order = 16)]
        public IList<cyravik.Contract.Plugins.AuthenticationModulePlugin.AuthenticationInformationValue> AuthenticationInformation { get; set; }
        
        /// <summary>
        /// When set, an already existing session for the user is ended instead of the login being
        /// refused or duplicated.
        /// </summary>
        [DataMember(Order=17)]
        public bool LogoutExistingSession { get; set; }

        /// <summary>
        /// Pass the code for the session to create, 0-desktop, 1-webclient
        /// </summary>
        [DataMember(Order=18)]
        public int SessionType { get; set; }
        
        [DataMember(Order=19)]
        public string UiCulture { get; set; }

        /// <summary>
        /// Optional: the client can pre-generate the guid for its upcoming session. That allows registering an authentication plugin that then can do things for this session. Leave empty for Guid.Empty 
        /// </summary>
        [DataMember(Order = 20)]
        public Guid SessionGuid { get; set; }

        /// <summary>
        /// Echoed back in the response together with a token, so a login can lead directly to a
        /// document download.
        /// </summary>
        [DataMember(Order = 21)]
        public string DownloadDocumentIdentifier { get; set; }

        [DataMember(Order = 22)]
        public bool WaitForExternalLogin { get; set; }

        /// <summary>
        /// This does not log in the user, but does some internal checks before and returns the reactivation token, if the user was recognized as an existing user without a valide license. 
        /// </summary>
        [DataMember(Order = 23)]
        public bool UseReactivationToken { get; set; }
    }
    
    /// <summary>
    /// Usersession at Order 10 holds the created session whose guid later requests send as
    /// SessionGuid.
    /// </summary>
    [DataContract()]
    public class UserLoginResponse : IHasResponseStatus
    {
        
        [DataMember(Order=10)]
        public dtoUsersessions Usersession { get; set; }

        [DataMember(Order = 20)]
        public string DownloadDocumentIdentifier { get; set; }

        [DataMember(Order = 21)]
        public string DownloadDocumentToken { get; set; }
        
        [DataMember(Order=1)]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
