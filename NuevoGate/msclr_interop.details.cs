using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace msclr.interop.details
{
	// msclr::interop::details::char_buffer<char>
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct cx
	{
		private long _storage;
	}
}
