/*
 * Holds one user session as a data contract: the session identity and type, the logged-in user and
 * group, UI culture, host address, start and last-activity times, a set of integer admin and role
 * flags, and expiry data. The type has both Serializable and DataContract attributes, so
 * formatters that look for either can handle it; the DataContractSerializer follows the
 * DataContract and its Order values.
 */
using ServiceStack;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace cyravik.Contract.Dto
{
    /// <summary>
    /// provides an interface for user session information
    /// </summary>
    [Serializable]
    [DataContract]
    public class dtoUsersessions
    {
        /// <summary>
        /// unique identifier to identify this session
        /// </summary>
        [DataMember(Order = 1)]
        public int Sessionid { get; set; }

        /// <summary>
        /// systemreference id (to be found/changed in web.config
        /// </summary>
        [DataMember(Order = 2)]
        public int Systemreference { get; set; }

        /// <summary>
        /// session guid; part of the returned session ticket
        /// </summary>
        [DataMember(Order = 3)]
        public string Sessionguid { get; set; }

        /// <summary>
        /// defines how this session has been created, user/group, type (system or external)
        /// </summary>
        [DataMember(Order = 4)]
        public int Sessiontype { get; set; }

        [DataMember(Order = 5)]
        public string UiCulture { get; set; }

        [DataMember(Order = 6)]
        public int User { get; set; }

        [DataMember(Order = 7)]
        public string Userloginname { get; set; }

        [DataMember(Order = 8)]
        public string Useremail { get; set; }

        [DataMember(Order = 9)]
        public int Usergroup { get; set; }

        [DataMember(Order = 10)]
        public string Usergroupname { get; set; }

        [DataMember(Order = 11)]
        public DateTime Sessionstarted { get; set; }

        [DataMember(Order = 12)]
        public DateTime Lastactivity { get; set; }

        [DataMember(Order = 13)]
        public string Hostip { get; set; }

        /// <summary>
        /// Each Is... flag is an int rather than a bool, so the contract carries whatever integer
        /// the producer sets; nothing in this type limits it to 0 or 1.
        /// </summary>
        [DataMember(Order = 14)]
        public int IsAdmin { get; set; }

        [DataMember(Order = 15)]
        public int IsImportAdmin { get; set; }

        /// <summary>
        /// From here on the members are virtual, so a derived type can override their accessors;
        /// they are still declared on this class and serialized in Order sequence.
        /// </summary>
        [DataMember(Order = 16)]
        public virtual int IsBatchDeletionAdmin { get; set; }

        [DataMember(Order = 17)]
        public virtual int IsWorkflowAdmin { get; set; }

        [DataMember(Order = 18)]
        public virtual string ReactivationToken { get; set; }

        [DataMember(Order = 19)]
        public virtual int DisconnectionInterval { get; set; }

        [DataMember(Order = 20)]
        public virtual int Workflowuserstatus { get; set; }

        [DataMember(Order = 21)]
        public virtual int AuthenticationModuleConfigurationId { get; set; }

        [DataMember(Order = 22)]
        public virtual int IsRightsAdmin { get; set; }

        [DataMember(Order = 23)]
        public virtual int IsConstraintsAdmin { get; set; }

        [DataMember(Order = 24)]
        public virtual int IsWorkflowRolesAdmin { get; set; }

        /// <summary>
        /// Order 25 is not used; Order values only need to rise, so the gap changes nothing in how
        /// members are sorted.
        /// </summary>
        [DataMember(Order = 26)]
        public virtual int IsWorkflowMonitor { get; set; }

        [DataMember(Order = 27)]
        public virtual int Sessionstate { get; set; }

        /// <summary>
        /// Nullable, so a session can carry no expiry at all, whereas Sessionstarted and
        /// Lastactivity are non-nullable and read as DateTime.MinValue when never set.
        /// </summary>
        [DataMember(Order = 28)]
        public virtual DateTime? Expires { get; set; }
    }
}
