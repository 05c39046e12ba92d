using ServiceStack;
using System;
using System.Runtime.Serialization;

namespace cyravik.Contract.Configuration
{
    /// <summary>
    /// Base configuration.
    /// </summary>
    [DataContract]
    public class dvSecuredContentBaseConfiguration
    {
        /// <summary>
        /// Master key ID
        /// </summary>
        [DataMember]
        public Guid MasterKeyId { get; set; }

        /// <summary>
        /// Master Public key PEM
        /// </summary>
        [DataMember]
        public string MasterPublicKeyPem { get; set; }

        /// <summary>
        /// Selected key mode.
        /// </summary>
        [DataMember]
        public SecuredContentKeyMode SelectedKeyMode { get; set; }

        /// <summary>
        /// Key mode
        /// </summary>
        public enum SecuredContentKeyMode
        {
            /// <summary>
            /// Secure mode
            /// </summary>
            SecureMode = 0,

            /// <summary>
            /// Convenience mode
            /// </summary>
            ConvenienceMode = 1
        }
    }
}
