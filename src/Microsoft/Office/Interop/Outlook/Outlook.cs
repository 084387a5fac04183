/*
 * Declares the few Outlook COM types needed to create, fill and send a mail item with attachments,
 * and turns off the missing-XML-doc warning for them. new Application() creates ApplicationClass
 * through the CoClass link, and CreateItem(olMailItem) returns an object that is cast to MailItem.
 * After that, To, Subject and Body are set, Attachments.Add attaches files, and Send dispatches
 * the mail.
 */
#pragma warning disable 1591

namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

	/// <summary>
	/// TypeIdentifier makes the runtime treat this local enum as Outlook's own type, so the values
	/// must match Outlook's constants.
	/// </summary>
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlAttachmentType")]
	public enum OlAttachmentType
	{
		olByValue = 1,
		olByReference = 4,
		olEmbeddeditem = 5,
		olOLE = 6
	}

	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlItemType")]
	public enum OlItemType
	{
		olMailItem = 0
	}

	[ComImport]
	[TypeIdentifier]
	[Guid("00063007-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Attachment
	{
	}

	/// <summary>
	/// DefaultMember "Item" binds the indexer through IDispatch.
	/// </summary>
	[ComImport]
	[DefaultMember("Item")]
	[TypeIdentifier]
	[Guid("0006303C-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Attachments : IEnumerable
	{
		/// <summary>
		/// Optional arguments left out are passed to Outlook as missing values.
		/// </summary>
		[DispId(101)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		Attachment Add([In] [MarshalAs(UnmanagedType.Struct)] object Source, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] object Type, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] object Position, [In] [MarshalAs(UnmanagedType.Struct)] [Optional] object DisplayName);
	}

	[ComImport]
	[TypeIdentifier]
	[Guid("00063034-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface MailItem
	{
		/// <summary>
		/// Each DispId must equal Outlook's dispatch id, because calls are bound by id and not by
		/// name.
		/// </summary>
		[DispId(3588)]
		string To { get; set; }

		[DispId(55)]
		string Subject { get; set; }

		[DispId(37120)]
		string Body { get; set; }

		[DispId(63509)]
		Attachments Attachments { get; }

		[DispId(61557)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Send();
	}

	/// <summary>
	/// Outlook's Application coclass; new Application() creates it.
	/// </summary>
	[ComImport]
	[Guid("0006F03A-0000-0000-C000-000000000046")]
	public class ApplicationClass
	{
	}

	[ComImport]
	[TypeIdentifier]
	[Guid("00063001-0000-0000-C000-000000000046")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[CoClass(typeof(ApplicationClass))]
	public interface Application
	{
		/// <summary>
		/// The result comes back as a bare IDispatch, so the caller must cast it, for example to
		/// MailItem for olMailItem.
		/// </summary>
		[DispId(266)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		object CreateItem([In] OlItemType ItemType);
	}
}
