using ServiceStack;
using ServiceStack.Auth;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace cyravik.Admin.Common
{
    /// <summary>
    /// Wraps the session list so the whole list travels as one data contract.
    /// </summary>
    [DataContract]
    public class AdminUserList
    {
        /// <summary>
        /// Gets or sets the list of user sessions.
        /// </summary>
        /// <value>
        /// The list of user sessions.
        /// </value>
        [DataMember(Order = 10)]
        public List<AdminUserSession> UserList { get; set; }
    }
    /// <summary>
    /// Administrator session built on the ServiceStack AuthUserSession base. The DataMember Order
    /// values fix the element order that DataContractSerializer writes and expects. Keep the
    /// existing numbers when adding members and give new members higher values. HashedPassword and
    /// Salt are data members, so they go wherever this contract is serialized.
    /// </summary>
    [DataContract]
    public class AdminUserSession : AuthUserSession
    {
        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        [DataMember(Order = 10)]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the domain of the user.
        /// </summary>
        /// <value>The domain of the user.</value>
        [DataMember(Order = 11)]
        public string UserDomain { get; set; }

        /// <summary>
        /// Gets or sets the hashed password.
        /// </summary>
        /// <value>
        /// The hashed password.
        /// </value>
        [DataMember(Order = 12)]
        public string HashedPassword { get; set; }

        /// <summary>
        /// Gets or sets the salt.
        /// </summary>
        /// <value>
        /// The salt.
        /// </value>
        [DataMember(Order = 13)]
        public string Salt { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is NTLM account.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is NTLM account; otherwise, <c>false</c>.
        /// </value>
        [DataMember(Order = 14)]
        public bool IsNtlmAccount { get; set; }

        /// <summary>
        /// Gets or sets the UI culture.
        /// </summary>
        /// <value>
        /// The UI culture.
        /// </value>
        [DataMember(Order = 15)]
        public CultureInfo UiCulture { get; set; }

        /// <summary>
        /// Gets or sets the session id.
        /// </summary>
        /// <value>
        /// The session id.
        /// </value>
        [DataMember(Order = 16)]
        public string SessionId { get; set; }

        /// <summary>
        /// Gets or sets the started at.
        /// </summary>
        /// <value>
        /// The started at.
        /// </value>
        [DataMember(Order = 17)]
        public DateTime StartedAt { get; set; }

        /// <summary>
        /// Gets or sets the last access at.
        /// </summary>
        /// <value>
        /// The last access at.
        /// </value>
        [DataMember(Order = 18)]
        public DateTime LastAccessAt { get; set; }
    }
}
