using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace IWshRuntimeLibrary
{
	/// <summary>
	/// The IWshShortcut interface is for working with .lnk shortcut files.
	///   You will use the CreateShortcut method of the WshShell object to
	///   create the shortcut file and return an IWshShortcut object you can
	///   manipulate.  You can then use the Save method to write the .lnk shortcut
	///   file to disk.
	/// </summary>
	[ComImport]
	[Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[DefaultMember("FullName")]
	[TypeIdentifier]
	public interface IWshShortcut
	{
		/// <summary>
		///   FullName property is the fully qualified path name of the shortcut.
		///   A .lnk file extension is required for shortcuts created under Windows
		///   95/NT.
		/// </summary>
		[DispId(0)]
		string FullName
		{
			// Each accessor repeats its property's DispId so IDispatch calls reach the right
			// member. BStr marshals the value as a COM string.
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		/// <summary>
		///   Description property is the shortcut description.
		/// </summary>
		[DispId(1001)]
		string Description
		{
			[DispId(1001)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			// The value is passed in only, so changes on the COM side are not marshaled back.
			[DispId(1001)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		///   TargetPath property is the File System path of the shortcut's target.
		/// </summary>
		[DispId(1005)]
		string TargetPath
		{
			// DispIds must match the dispatch IDs of the COM interface named by the Guid. A wrong
			// value sends the call to another member.
			[DispId(1005)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(1005)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		///   WorkingDirectory property is the working directory of the shortcut's target.
		/// </summary>
		[DispId(1007)]
		string WorkingDirectory
		{
			// The getter and setter here use the same DispId as the property, as above.
			[DispId(1007)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(1007)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		///   Saves the shortcut.  The .lnk file extension is required when
		///   saving under Windows 95/98/NT, however is not needed for Windows XP.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2001)]
		void Save();
	}
}
