/*
 * Declares a minimal set of Outlook COM types for mail automation. The application interface
 * creates an item from an OlItemType value. A mail item exposes its subject, its attachments
 * collection and a Display call, and the attachments collection adds new entries. Each type
 * carries its Outlook type library identity, so the runtime treats it as equivalent to the real
 * COM type.
 */
namespace Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Members are numbered implicitly from 0, so olMailItem is 0 and olDistributionListItem is 7;
    /// CreateItem passes this number to Outlook, so reordering the members changes which item is
    /// created.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Outlook.OlItemType")]
    public enum OlItemType
    {
        olMailItem,
        olAppointmentItem,
        olContactItem,
        olTaskItem,
        olJournalItem,
        olNoteItem,
        olPostItem,
        olDistributionListItem
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("00063001-0000-0000-C000-000000000046")]
    public interface _Application
    {
        [DispId(12289)]
        string Name { [DispId(12289), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Returns the new item as a plain IDispatch object; callers cast it to the interface for
        /// the requested type, such as _MailItem for olMailItem.
        /// </summary>
        [DispId(266), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateItem([In] OlItemType ItemType);

        [DispId(275), MethodImpl(MethodImplOptions.InternalCall)]
        void Quit();

        [DispId(287), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object ActiveWindow();
    }

    [ComImport]
    [Guid("00063034-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface _MailItem
    {
        [DispId(63509)]
        Attachments Attachments { [DispId(63509), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Marshaled as a COM BSTR in both directions.
        /// </summary>
        [DispId(55)]
        string Subject
        {
            [DispId(55), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get;
            [DispId(55), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set;
        }

        /// <summary>
        /// Modal is optional and marshaled as a VARIANT, so it may be omitted.
        /// </summary>
        [DispId(61606), MethodImpl(MethodImplOptions.InternalCall)]
        void Display([In, Optional, MarshalAs(UnmanagedType.Struct)] object Modal);
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("0006303C-0000-0000-C000-000000000046")]
    public interface Attachments
    {
        /// <summary>
        /// Only Source is required; Type, Position and DisplayName are optional VARIANT arguments,
        /// and the added attachment is returned.
        /// </summary>
        [DispId(101), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Attachment Add([In, MarshalAs(UnmanagedType.Struct)] object Source, [In, MarshalAs(UnmanagedType.Struct), Optional] object Type, [In, MarshalAs(UnmanagedType.Struct), Optional] object Position, [In, MarshalAs(UnmanagedType.Struct), Optional] object DisplayName);
    }
}
