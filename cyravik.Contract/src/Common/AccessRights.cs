/*
 * Wraps a set of AccessPermission bit flags in a mutable object that is checked on entry, combined
 * by MergeWith and queried through one boolean property per flag. Integers that come in through
 * the constructor or the int overload of MergeWith pass IsValidFlag first, so undefined bits are
 * rejected with an exception. Every MergeWith overload changes the instance in place and returns
 * it, so calls can chain. Zero on either side makes the result NoAccess for good. HasAtLeast
 * compares two instances flag by flag, and CreateFullAccessRights builds one that holds every
 * defined flag.
 */
using System;
using System.Linq;
using cyravik.Contract.Exceptions;
using cyravik.Contract.Common;

namespace cyravik.Contract.Common
{
    #region Used Enumerations

    /// <summary>
    /// Access permission levels.
    /// </summary>
    [Flags]
    public enum AccessPermission
    {
        /// <summary>
        /// Every named value is zero or a distinct single bit. IsValidFlag, the OR in MergeWith and
        /// the sum in CreateFullAccessRights all rely on that, so a new member needs the next
        /// unused power of two.
        /// </summary>
        NoAccess = 0,
        ShowObjectEntry = 1,
        ShowPublicObjectDetails = 2,
        ShowObjectDetails = 4,
        ShowDocumentPreview = 8,
        EditObjectEntry = 16,
        EditObjectDetails = 32,
        EditDocument = 64,
        DeleteObject = 128,
        CreateNewObject = 256,
        ApproveDocument = 512,
        ManageAccess = 1024,
        ExportDocument = 2048,
        PrintDocument = 4096,
        DownloadDocument = 8192,
        MailDocument = 16384,
        OpenDocument = 32768,
        ShareDocument = 65536,
        ShowApprovedDocumentPreview = 131072,
        ShowNotes = 262144,
        EditNotes = 524288,
        ShowVersionList = 1048576,
        ShowHistory = 2097152,
        ShowWorkflowLog = 4194304,
        EditObjectRelations = 8388608
    }

    #endregion
    

    /// <summary>
    /// The AccessRights class wraps a combination of AccessPermission flags.
    /// </summary>
    /// <example>
    /// AccessRights ar = new AccessRights();
    /// bool canEdit = ar.EditDocument;
    /// bool anyAccess = ar.ShowObjectEntry || ar.ShowObjectDetails;
    /// </example>
    public class AccessRights
    {
        #region Used Flags

        /// <summary>
        /// Current flag set, assigned by the constructor and afterwards changed only by MergeWith;
        /// AccessRight and each boolean property read it.
        /// </summary>
        private AccessPermission _ar;

        #endregion

        #region Constructors

        /// <summary>
        /// Example: 5 is accepted as ShowObjectEntry plus ShowObjectDetails, while 16777216, a bit
        /// no member defines, fails the check and throws before _ar is assigned.
        /// </summary>
        public AccessRights( int rights )
        {
            if( !IsValidFlag<AccessPermission>( rights ) )
            {
                throw new AccessRuleException( "SYSTEM", 
                    new LocalizedServerMessage()
                    {
                        LocalizedMessage = "Invalid access permissions",
                        Message = "Invalid access permissions",
                        Method = "AccessRights"
                    } );
            }
            _ar = (AccessPermission)rights;
        }

        /// <summary>
        /// Starts as NoAccess. Since MergeWith keeps NoAccess once it is set, an instance made this
        /// way stays without rights whatever is merged into it later.
        /// </summary>
        public AccessRights()
            : this( 0 )
        {
        }

        #endregion


        /// <summary>
        /// An enum's ToString gives member names when the value is made entirely of defined flags
        /// and falls back to the plain number otherwise, so a result equal to the int's own text
        /// means some bit is undefined. Zero passes because NoAccess names it, and negatives fail.
        /// The cast through object unboxes the int as T, which only succeeds when T has int as its
        /// underlying type.
        /// </summary>
        private static bool IsValidFlag<T>( int x ) where T : struct
        {
            return x.ToString() != ((T)(object)x).ToString();
        }


        /// <summary>
        /// Validates like the constructor but throws InvalidDataFormatException instead of
        /// AccessRuleException, then defers to the AccessPermission overload.
        /// </summary>
        public AccessRights MergeWith( int rights )
        {
            if( ! IsValidFlag<AccessPermission>( rights ) )
            {
                throw new InvalidDataFormatException( "SYSTEM",
                    new LocalizedServerMessage()
                    {
                        LocalizedMessage = "Invalid access permissions",
                        Message = "Invalid access permissions",
                        Method = "AccessRights"
                    } );
            }
            AccessPermission secondaryRights = (AccessPermission)rights;
            return MergeWith( secondaryRights );
        }

        /// <summary>
        /// Zero on either side wins: a current value of 1 merged with 4 gives 5, while merging 0,
        /// or merging anything into 0, gives 0. The enum value is used as given, with no
        /// IsValidFlag check. Returns the same instance, not a copy.
        /// </summary>
        public AccessRights MergeWith( AccessPermission secondaryRights )
        {
            if( (int)secondaryRights == 0 || _ar == AccessPermission.NoAccess )
            {
                _ar = AccessPermission.NoAccess;
            }
            else
            {
                _ar |= secondaryRights;
            }
            return this;
        }

        /// <summary>
        /// Same rule as the AccessPermission overload, reading the other object's AccessRight. The
        /// argument itself is left unchanged, and a null argument throws NullReferenceException.
        /// </summary>
        public AccessRights MergeWith( AccessRights secondaryRights )
        {
            if( (int)secondaryRights.AccessRight == 0 || _ar == AccessPermission.NoAccess )
            {
                _ar = AccessPermission.NoAccess;
            }
            else
            {
                _ar |= secondaryRights.AccessRight;
            }
            return this;
        }

        /// <summary>
        /// True when every flag set in compareRights is also set here, and always true when
        /// compareRights is NoAccess. Example: with this at 5, compareRights 1 gives true and 3
        /// gives false, because ShowPublicObjectDetails (2) is missing. An instance with NoAccess
        /// only passes against another NoAccess. All checks run without stopping early, so each new
        /// enum member needs its own line here.
        /// </summary>
        public bool HasAtLeast( AccessRights compareRights )
        {
            bool result = true;

            if( compareRights.NoAccess )
                return result;

            // if compareRights has little access as _rights then result will
            // get false, Because _rights must have all rights, the compareRights
            // contains, to return true.

            if( compareRights.ApproveDocument && ! this.ApproveDocument ) result = false;
            if( compareRights.CreateNewObject && ! this.CreateNewObject ) result = false;
            if( compareRights.DeleteObject && ! this.DeleteObject ) result = false;
            if( compareRights.EditDocument && ! this.EditDocument ) result = false;
            if( compareRights.EditObjectDetails && ! this.EditObjectDetails ) result = false;
            if( compareRights.EditObjectEntry && ! this.EditObjectEntry ) result = false;
            if( compareRights.ShowDocumentPreview && ! this.ShowDocumentPreview ) result = false;
            if( compareRights.ShowObjectDetails && ! this.ShowObjectDetails ) result = false;
            if( compareRights.ShowObjectEntry && ! this.ShowObjectEntry ) result = false;
            if( compareRights.ShowPublicObjectDetails && ! this.ShowPublicObjectDetails ) result = false;
            if( compareRights.ManageAccess && ! this.ManageAccess ) result = false;
            if( compareRights.ExportDocument && ! this.ExportDocument ) result = false;
            if( compareRights.PrintDocument && ! this.PrintDocument ) result = false;
            if( compareRights.DownloadDocument && ! this.DownloadDocument ) result = false;
            if( compareRights.MailDocument && ! this.MailDocument ) result = false;
            if( compareRights.OpenDocument && ! this.OpenDocument ) result = false;
            if( compareRights.ShareDocument && ! this.ShareDocument ) result = false;
            if( compareRights.ShowApprovedDocumentPreview && ! this.ShowApprovedDocumentPreview ) result = false;
            if( compareRights.ShowNotes && ! this.ShowNotes ) result = false;
            if( compareRights.EditNotes && ! this.EditNotes ) result = false;
            if( compareRights.ShowVersionList && ! this.ShowVersionList ) result = false;
            if( compareRights.ShowHistory && ! this.ShowHistory ) result = false;
            if( compareRights.ShowWorkflowLog && ! this.ShowWorkflowLog ) result = false;
            if( compareRights.EditObjectRelations && ! this.EditObjectRelations ) result = false;

            // All twenty-four flags from ShowObjectEntry through EditObjectRelations are compared above.
            return result;
        }

        #region Access right Properties

        /// <summary>
        /// Raw combined value, usable for storage or for the AccessPermission overload of
        /// MergeWith.
        /// </summary>
        public AccessPermission AccessRight
        {
            get { return _ar; }
        }

        /// <summary>
        /// Checks the whole value for zero, unlike the properties below, which each mask out one
        /// bit.
        /// </summary>
        public bool NoAccess
        {
            get { return _ar == AccessPermission.NoAccess; }
        }
        public bool ShowObjectEntry
        {
            get { return (_ar & AccessPermission.ShowObjectEntry) == AccessPermission.ShowObjectEntry; }
        }

        public bool ShowPublicObjectDetails
        {
            get { return (_ar & AccessPermission.ShowPublicObjectDetails) == AccessPermission.ShowPublicObjectDetails; }
        }

        public bool ShowObjectDetails
        {
            get { return (_ar & AccessPermission.ShowObjectDetails) == AccessPermission.ShowObjectDetails; }
        }

        public bool ShowDocumentPreview
        {
            get { return (_ar & AccessPermission.ShowDocumentPreview) == AccessPermission.ShowDocumentPreview; }
        }

        public bool EditObjectEntry
        {
            get { return (_ar & AccessPermission.EditObjectEntry) == AccessPermission.EditObjectEntry; }
        }

        public bool EditObjectDetails
        {
            get { return (_ar & AccessPermission.EditObjectDetails) == AccessPermission.EditObjectDetails; }
        }

        public bool EditDocument
        {
            get { return (_ar & AccessPermission.EditDocument) == AccessPermission.EditDocument; }
        }

        public bool DeleteObject
        {
            get { return (_ar & AccessPermission.DeleteObject) == AccessPermission.DeleteObject; }
        }

        public bool CreateNewObject
        {
            get { return (_ar & AccessPermission.CreateNewObject) == AccessPermission.CreateNewObject; }
        }

        public bool ApproveDocument
        {
            get { return (_ar & AccessPermission.ApproveDocument) == AccessPermission.ApproveDocument; }
        }

        public bool ManageAccess
        {
            get { return (_ar & AccessPermission.ManageAccess) == AccessPermission.ManageAccess; }
        }

        public bool ExportDocument
        {
            get { return (_ar & AccessPermission.ExportDocument) == AccessPermission.ExportDocument; }
        }

        public bool PrintDocument
        {
            get { return (_ar & AccessPermission.PrintDocument) == AccessPermission.PrintDocument; }
        }

        public bool DownloadDocument
        {
            get { return (_ar & AccessPermission.DownloadDocument) == AccessPermission.DownloadDocument; }
        }

        public bool MailDocument
        {
            get { return (_ar & AccessPermission.MailDocument) == AccessPermission.MailDocument; }
        }

        public bool OpenDocument
        {
            get { return (_ar & AccessPermission.OpenDocument) == AccessPermission.OpenDocument; }
        }

        public bool ShareDocument
        {
            get { return (_ar & AccessPermission.ShareDocument) == AccessPermission.ShareDocument; }
        }

        public bool ShowApprovedDocumentPreview
        {
            get { return (_ar & AccessPermission.ShowApprovedDocumentPreview) == AccessPermission.ShowApprovedDocumentPreview; }
        }

        public bool ShowNotes
        {
            get { return (_ar & AccessPermission.ShowNotes) == AccessPermission.ShowNotes; }
        }

        public bool EditNotes
        {
            get { return (_ar & AccessPermission.EditNotes) == AccessPermission.EditNotes; }
        }

        public bool ShowVersionList
        {
            get { return (_ar & AccessPermission.ShowVersionList) == AccessPermission.ShowVersionList; }
        }

        public bool ShowHistory
        {
            get { return (_ar & AccessPermission.ShowHistory) == AccessPermission.ShowHistory; }
        }
        public bool ShowWorkflowLog
        {
            get { return (_ar & AccessPermission.ShowWorkflowLog) == AccessPermission.ShowWorkflowLog; }
        }
        public bool EditObjectRelations
        {
            get { return (_ar & AccessPermission.EditObjectRelations) == AccessPermission.EditObjectRelations; }
        }


        /// <summary>
        /// Sums all enum values, with NoAccess counting as 0. Because each member is a distinct
        /// bit, the sum equals their OR: 1 + 2 + ... + 8388608 = 16777215. A duplicated or combined
        /// member would be counted twice and could then fail the constructor's check.
        /// </summary>
        public static AccessRights CreateFullAccessRights()
        {
            return new AccessRights((int)Enum.GetValues(typeof(AccessPermission)).Cast<int>().Sum());
        }
        #endregion
    }
}
