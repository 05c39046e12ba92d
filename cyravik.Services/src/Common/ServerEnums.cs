using cyravik.Contract.Common;

namespace cyravik.Services.Common
{
    /// <summary>
    /// Rights the security task grants: a reader gets the rights the documentation's rule legend
    /// lists as read rights.
    /// </summary>
    public enum SecurityAccessRight
    {
        Reader = AccessPermission.ShowObjectEntry | AccessPermission.ShowPublicObjectDetails | AccessPermission.ShowObjectDetails
            | AccessPermission.ShowDocumentPreview | AccessPermission.PrintDocument | AccessPermission.DownloadDocument
            | AccessPermission.OpenDocument | AccessPermission.ShowApprovedDocumentPreview | AccessPermission.ShowNotes
            | AccessPermission.ShowVersionList | AccessPermission.ShowHistory | AccessPermission.ShowWorkflowLog
    }

    /// <summary>
    /// Objects.Status while the server imports a document itself: a bit of its own beside the
    /// dvObjectStatus flags, cleared to NoState when the import is done.
    /// </summary>
    public enum OperationState
    {
        NoState = 0,
        IsBeingImported = 0x400
    }

    /// <summary>
    /// Downloads.Downloadstatus: a new download is valid until it is withdrawn.
    /// </summary>
    public enum dvDownloadstatus
    {
        Invalid = 0,
        Valid = 1
    }

    /// <summary>
    /// Downloadoperations.Downloadoperationstatus: undefined when the operation is recorded, then
    /// the outcome of the file transfer.
    /// </summary>
    public enum dvDownloadoperationstatus
    {
        Undefined = 0,
        FinishedSuccessfully = 1,
        DownloadError = 2
    }

    /// <summary>
    /// Property-list field ids of a user: the login name is the object's name, the display name
    /// its description.
    /// </summary>
    public enum ExtendedObjecttypedefinitions
    {
        CyravikUserLoginName = dvStandardField.Object_Name,
        CyravikUserName = dvStandardField.Object_Description
    }

    /// <summary>
    /// Object type definition ids of the user's system fields (the schema's first rows); the user
    /// name is the object's name, not a definition.
    /// </summary>
    public enum dvStandardOtd
    {
        USER_NAME = dvStandardField.Object_Name,
        USER_PASSWORD = 1,
        USER_EXPIRYDATE = 6
    }

    /// <summary>
    /// Object type definition ids of the group's bool system fields.
    /// </summary>
    public enum dvOBA
    {
        IsHidden = 9
    }

    /// <summary>
    /// Objectrelations.Relationtype: a link made by a user, or a group membership read from the
    /// directory.
    /// </summary>
    public enum dvRelationType
    {
        Standard = 0,
        AdrelationGroup = 1
    }
}
