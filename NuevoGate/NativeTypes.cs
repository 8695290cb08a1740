/*
 * Fixed-size blocks giving managed code the layout of native C++ types: every gcroot and
 * auto_gcroot takes 8 bytes, one pointer-sized handle, and the two at the end take 16.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// gcroot<String^>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct gcroot_String
{
    private long _storage;
}

// msclr::auto_gcroot<ResponseCallbackAdapter^>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct auto_gcroot_ResponseCallbackAdapter
{
    private long _storage;
}

// msclr::auto_gcroot<AuthorizationCallbackAdapter^>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct auto_gcroot_AuthorizationCallbackAdapter
{
    private long _storage;
}

// msclr::auto_gcroot<WebUtil::Authorization^>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct auto_gcroot_Authorization
{
    /// <summary>
    /// DestroyAuthorizationImpl reads this and gcroot_Authorization over the same first bytes of an
    /// AuthorizationImpl.
    /// </summary>
    private long _storage;
}

// gcroot<ResponseCallbackAdapter^>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct gcroot_ResponseCallbackAdapter
{
    private long _storage;
}

// gcroot<AuthorizationCallbackAdapter^>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct gcroot_AuthorizationCallbackAdapter
{
    private long _storage;
}

// gcroot<WebUtil::Authorization^>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct gcroot_Authorization
{
    private long _storage;
}

/// <summary>
/// Size pads the block to 16 bytes; the int field only sets its alignment to 4, while a long field
/// gives the others an alignment of 8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _s__ThrowInfo
{
    private int _storage;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct __std_exception_data
{
    private long _storage;
}
