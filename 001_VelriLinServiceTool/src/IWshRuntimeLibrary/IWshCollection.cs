using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
	/// <summary>
	/// The IWshCollection interface is the collection returned by WshShell.SpecialFolders;
	///   Item takes a folder name such as "Desktop" and returns its path.
	/// </summary>
	[ComImport]
	[Guid("F935DC27-1CF0-11D0-ADB9-00C04FD58A0B")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeIdentifier]
	public interface IWshCollection
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object Item([In] [MarshalAs(UnmanagedType.Struct)] ref object Index);
	}
}
