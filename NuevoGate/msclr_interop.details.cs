/*
 * An 8-byte block, one pointer wide, for the char buffer used in string marshalling.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace msclr.interop.details
{
	// msclr::interop::details::char_buffer<char>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct char_buffer_char
	{
		private long _storage;
	}
}
