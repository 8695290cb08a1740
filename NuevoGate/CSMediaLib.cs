/*
 * Declares a 16-byte native time value that managed code holds only as opaque storage; its one
 * operation, CopyFrom, passes target and source pointers to a native routine that performs the
 * copy.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;

using CSMediaLib;
using EditorMediaLib;

namespace CSMediaLib
{
    [StructLayout(LayoutKind.Sequential, Size = 0x10)]
    [NativeCppClass]
    internal struct RationalTime
    {
        private long _storage;

        [SpecialName]
        public static unsafe void CopyFrom(RationalTime* target, RationalTime* source)
        {
            Module1.AssignRationalTime(target, source);
        }
    }
}
