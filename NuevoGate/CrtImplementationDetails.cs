/*
 * Managed mirrors of the C++ runtime's load-tracking types: Progress marks each initialization
 * stage, and the two structs are opaque native blocks whose StructLayout Size fixes their byte
 * count.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CrtImplementationDetails
{
    // <CrtImplementationDetails>::Progress
    internal enum Progress
    {
        NotStarted,
        Started,
        Finished
    }

    // <CrtImplementationDetails>::LanguageSupport (gcroot<String^> of the error message)
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct LanguageSupport
    {
        private long _storage;
    }

    // <CrtImplementationDetails>::ThisModule
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    [NativeCppClass]
    internal struct ThisModule
    {
        private byte _storage;
    }
}
