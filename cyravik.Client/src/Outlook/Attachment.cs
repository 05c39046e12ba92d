namespace Outlook
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Embedded interop type for Outlook's Attachment, the result of Attachments.Add; the client
    /// calls none of its members.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("00063007-0000-0000-C000-000000000046")]
    public interface Attachment
    {
    }
}
