using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
	/// <summary>
	/// The part of the Windows Script Host shell object that the program calls: the special
	///   folders (e.g. "Desktop") and CreateShortcut. Declared as a dispatch interface, so calls go
	///   through IDispatch by DispId and the member order does not matter.
	/// </summary>
	[ComImport]
	[Guid("41904400-BE18-11D3-A28B-00104BD35090")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeIdentifier]
	public interface IWshShell3
	{
		/// <summary>
		///   SpecialFolders property returns the collection of special folder paths.
		/// </summary>
		[DispId(100)]
		IWshCollection SpecialFolders
		{
			[DispId(100)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		///   Creates a shortcut object (IWshShortcut) for the given .lnk path; the file is only
		///   written by its Save method.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1002)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object CreateShortcut([In] [MarshalAs(UnmanagedType.BStr)] string PathLink);
	}

	/// <summary>
	/// The WshShell coclass as an interface, so that "new WshShell()" creates the COM object
	///   WshShellClass.
	/// </summary>
	[ComImport]
	[Guid("41904400-BE18-11D3-A28B-00104BD35090")]
	[CoClass(typeof(WshShellClass))]
	public interface WshShell : IWshShell3
	{
	}

	/// <summary>
	/// The registered WshShell COM class (CLSID of the Windows Script Host object model).
	/// </summary>
	[ComImport]
	[Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
	[ClassInterface(ClassInterfaceType.None)]
	public class WshShellClass
	{
	}
}
