/*
 * Native WebUtil types as fixed-size blocks: Authorization takes 16 bytes, a vtable pointer at 0
 * and its AuthorizationImpl pointer at 8, as DestroyAuthorization reads it; AuthorizationImpl
 * takes 24.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WebUtil.Native
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct Authorization
    {
        private long _storage;
    }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    [NativeCppClass]
    internal struct AuthorizationImpl
    {
        private long _storage;
    }

    [StructLayout(LayoutKind.Sequential, Size = 1)]
    [NativeCppClass]
    internal struct Helpers
    {
        private byte _storage;
    }
}

namespace WebUtil.Native.Interfaces
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct IAuthorization
    {
        private long _storage;
    }
}
