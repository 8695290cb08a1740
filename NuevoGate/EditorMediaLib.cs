using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EditorMediaLib
{
	/// <summary>
	/// This is one byte only, a scope for NuevoDisplayMode, and it carries no data.
	/// </summary>
	[StructLayout (LayoutKind. Sequential, Size = 1)]
	[NativeCppClass]
	public struct NuevoTypes
	{
		private byte _storage;

		public enum NuevoDisplayMode
		{
		}
	}

	// only pointed to: the size of the native bundle is not known here
	[StructLayout (LayoutKind. Sequential, Size = 8)]
	[NativeCppClass]
	public struct NuevoRestrictionBundle
	{
		private long _storage;
	}

	// only pointed to: the size of the native bundle is not known here
	[StructLayout (LayoutKind. Sequential, Size = 8)]
	[NativeCppClass]
	public struct NuevoValueBundle
	{
		private long _storage;
	}

	/// <summary>
	/// The size is that of the single field; the native contents are reached through pointers.
	/// </summary>
	[StructLayout (LayoutKind. Sequential, Size = 8)]
	[NativeCppClass]
	internal struct INuevoConfigUpdater
	{
		private long _storage;
	}

	[StructLayout (LayoutKind. Sequential, Size = 8)]
	[NativeCppClass]
	internal struct IMP4Constraints
	{
		private long _storage;
	}
}
