using cyravik.Contract.Common;
using cyravik.Contract.Dto;
using cyravik.Contract.Interfaces;
using ServiceStack;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace cyravik.Contract.Operations.ObjectFunctions
{
    /// <summary>
    /// Request to create or save an object. When a new file version is attached, the Version fields
    /// describe it and the response returns an upload GUID for the file content.
    /// </summary>
    [Description("Creates or edits an object")]
    [Route("/setobject", "POST")]
    [DataContract]
    public class SetObject : IRequiresDvSession
    {
        #region Datamembers

        /// <summary>
        ///   Object to save or create
        /// </summary>
        [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
        public dtoObjects ObjectToSave { get; set; }

        /// <summary>
        ///   Original filename of associated file version (if new version is associated)
        /// </summary>
        [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
        public string VersionOriginalFilename { get; set; }

        /// <summary>
        ///   Comment for new version
        /// </summary>
        [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 2)]
        public string VersionComment { get; set; }

        /// <summary>
        ///   Metadata that will be saved as xml for new version
        /// </summary>
        [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 3)]
        public string VersionExternalMetadata { get; set; }

        /// <summary>
        ///   Number of versions which are kept for new file version.
        ///   Null: Use default value which is the value of parameter numberofversionswhichshouldbeshownormodelusedforfile of global ini file.
        ///   0: Save all file versions. You won\'t be able to delete any file version if you set this value.
        ///   Values greater than 0: Only the number of file versions specified will be saved by saving an object. If there are more versions that this number, the oldest versions will be deleted. Example: A new version shall be uploaded, 15 versions already exist. Value of this parameter is 10. Result: New version will be saved as 16th version, the 6 oldest versions will be deleted to have 10 versions of the file.
        /// </summary>
        [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 4)]
        public dvVersionNumber VersionNumber { get; set; }

        /// <summary>
        /// Session fields sit at order 1 while payload members start at DataMemberStartPosition, so
        /// the two ranges must not overlap when members are added.
        /// </summary>
        [DataMember(Order = 1)]
        public Guid SessionGuid { get; set; }

        #endregion Datamembers

        #region Methods

        #endregion Methods
    }

    /// <summary>
    /// SavedObject carries the object as stored by the server, which can differ from the object
    /// that was sent.
    /// </summary>
    [DataContract]
    public class SetObjectResponse : IHasResponseStatus
    {
        #region Properties

        /// <summary>
        ///   Saved object with actual data
        /// </summary>
        [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition)]
        public dtoObjects SavedObject { get; set; }

        /// <summary>
        ///   GUID for file upload if new version is added
        /// </summary>
        [DataMember(Order = (int)DataContractOrder.DataMemberStartPosition + 1)]
        public string DocUploadGuid { get; set; }

        /// <summary>
        /// ResponseStatus keeps order 1 in every response so that the error details are serialized
        /// ahead of the payload.
        /// </summary>
        [DataMember(Order = 1)]
        public ResponseStatus ResponseStatus { get; set; }

        #endregion Properties
    }
}
