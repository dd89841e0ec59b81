/*
 * Declares, as embedded COM dispatch interfaces, the small slice of Outlook's object model that
 * the mail code drives. An Application object yields a mail item through CreateItem and a MAPI
 * NameSpace through GetNamespace. The mail item exposes Subject, Body, Recipients and Attachments,
 * and it can be sent or displayed. The namespace leads to an Accounts count. Because every
 * interface is InterfaceIsIDispatch, each call is made late-bound by its DispId, so those numbers,
 * not the member names or their order, decide what Outlook runs. The TypeIdentifier and Guid pairs
 * let the runtime match these local types to Outlook's own interop types by identity.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Values count up from zero, so olMailItem is 0 and olDistributionListItem is 7; after the
    /// explicit 11, olMobileItemMMS takes 12. Only olMailItem is passed to CreateItem.
    /// </summary>
    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlItemType")]
    public enum OlItemType
    {
        olMailItem,
        olAppointmentItem,
        olContactItem,
        olTaskItem,
        olJournalItem,
        olNoteItem,
        olPostItem,
        olDistributionListItem,
        olMobileItemSMS = 11,
        olMobileItemMMS
    }

    [TypeIdentifier]
    [ComImport]
    [Guid("0006303B-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("Item")]
    public interface Recipients : IEnumerable
    {
        /// <summary>
        /// Takes a name or address string and returns the new Recipient, which the caller then
        /// passes straight to Resolve.
        /// </summary>
        [DispId(111)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Recipient Add([In][MarshalAs(UnmanagedType.BStr)] string Name);
    }

    [TypeIdentifier]
    [ComImport]
    [Guid("00063045-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Recipient
    {
        /// <summary>
        /// MapiEmailService ignores the returned flag, so an address that does not resolve does not
        /// stop the mail.
        /// </summary>
        [DispId(113)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool Resolve();
    }

    /// <summary>
    /// This is the mail item produced by Application.CreateItem; the caller reaches it by a type
    /// test on the returned IDispatch object.
    /// </summary>
    [TypeIdentifier]
    [ComImport]
    [Guid("00063034-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _MailItem
    {
        [DispId(61557)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Send();

        [DispId(63509)]
        Attachments Attachments
        {
            [DispId(63509)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(37120)]
        string Body
        {
            [DispId(37120)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;

            [DispId(37120)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(55)]
        string Subject
        {
            [DispId(55)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;

            [DispId(55)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Modal is optional; passing Type.Missing, as MapiEmailService does, leaves the argument
        /// out of the dispatch call.
        /// </summary>
        [DispId(61606)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Display([In][Optional][MarshalAs(UnmanagedType.Struct)] object Modal);

        [DispId(63508)]
        Recipients Recipients
        {
            [DispId(63508)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [TypeIdentifier]
    [ComImport]
    [Guid("0006303C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("Item")]
    public interface Attachments : IEnumerable
    {
        /// <summary>
        /// All four arguments go as VARIANTs. MapiEmailService passes the file path, a fixed type
        /// value, the file's index plus one as position, and the path again as display name.
        /// </summary>
        [DispId(101)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        Attachment Add(
            [In] [MarshalAs(UnmanagedType.Struct)] object Source,
            [In][Optional][MarshalAs(UnmanagedType.Struct)] object Type,
            [In][Optional][MarshalAs(UnmanagedType.Struct)] object Position,
            [In][Optional][MarshalAs(UnmanagedType.Struct)] object DisplayName);
    }

    /// <summary>
    /// Lists only the members that MapiEmailService calls; Outlook's class id 0006F03A creates it.
    /// </summary>
    [TypeIdentifier]
    [ComImport]
    [Guid("00063001-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Application
    {
        /// <summary>
        /// WriteMail reads this only to log which Outlook version answered.
        /// </summary>
        [DispId(278)]
        string Version
        {
            [DispId(278)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Returns a plain IDispatch object rather than a typed item, so the caller must test its
        /// type before use.
        /// </summary>
        [DispId(266)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateItem([In] OlItemType ItemType);

        /// <summary>
        /// Called with "MAPI" during profile detection; a failure here is caught there and reported
        /// as no Outlook application.
        /// </summary>
        [DispId(272)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        NameSpace GetNamespace([In][MarshalAs(UnmanagedType.BStr)] string Type);
    }

    /// <summary>
    /// The MAPI namespace of Application.GetNamespace; MapiEmailService reads its accounts only.
    /// </summary>
    [TypeIdentifier]
    [ComImport]
    [Guid("00063002-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface NameSpace
    {
        [DispId(64352)]
        Accounts Accounts
        {
            [DispId(64352)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// The accounts of the MAPI namespace; MapiEmailService counts them.
    /// </summary>
    [TypeIdentifier]
    [ComImport]
    [Guid("000630C4-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Accounts : IEnumerable
    {
        /// <summary>
        /// A value above zero is what IsOutlookProfileConfigured treats as a configured profile.
        /// </summary>
        [DispId(80)]
        int Count
        {
            [DispId(80)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    /// <summary>
    /// The result of Attachments.Add; the code uses none of its members.
    /// </summary>
    [TypeIdentifier]
    [ComImport]
    [Guid("00063007-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Attachment
    {
    }
}
