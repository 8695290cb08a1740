/*
 * Connects native structures in this module to managed objects and manages how the module loads
 * and unloads. It binds to C runtime and Windows functions and builds byte and UTF-16 string
 * helpers on malloc, free and memmove. GCHandle-backed slots let native memory hold managed
 * Authorization objects, callback adapters and an error message. A slot is a pointer-sized field
 * holding a GCHandle: an Alloc or Init method creates the handle, Get and Set read or repoint its
 * target, Reset disposes the old target before swapping, and Free releases the handle and zeroes
 * the slot. InitializeLanguageSupport counts the domain and records a stage message, so failures
 * become ModuleLoadException; DomainUnload and Cleanup undo the count, and the last domain out
 * tears down native startup state. A reference-counted monitor lock and encoded exit-callback
 * lists, kept in static fields, support this startup state.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using WebUtil;
using WebUtil.Native.Interfaces;
using msclr;
using Authorization = WebUtil.Authorization;

internal static partial class Module1
{
    /// <summary>
    /// Set to 1 by the first DomainUnload that gets past its guard, and Interlocked.Exchange on it
    /// stops later unload notifications from repeating the teardown. FixedAddressValueType keeps
    /// this static, and every other static marked with it here, at one address for its whole
    /// lifetime.
    /// </summary>
    [FixedAddressValueType]
    internal static int domainUnloaded;

    /// <summary>
    /// Progress records are cleared only through the matching Reset methods below, which assign
    /// default(Progress); nativeProgress, perProcessProgress and perAppDomainProgress follow the
    /// same rule.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress vtablesProgress;

    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress nativeProgress;

    /// <summary>
    /// DomainUnload does nothing while this is 0, so an unload notification that arrives before
    /// initialization finished skips all teardown; ResetDomainInitialized puts it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int domainInitialized;

    [FixedAddressValueType]
    internal static bool isDefaultDomain;

    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress perProcessProgress;

    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress perAppDomainProgress;

    /// <summary>
    /// End of the per-domain exit-callback list. _initatexit_app_domain sets it equal to the begin
    /// pointer, so begin equal to end means an empty list. Both fields hold EncodePointer output
    /// rather than raw addresses, so they must pass through DecodePointer before use.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Raw GCHandle pointer to the object used as the monitor by EnterLock and ExitLock; null means
    /// no lock exists yet, and GetLockHandle then returns null.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* lockHandle;

    /// <summary>
    /// Counts InitializeLock calls not yet matched by ReleaseLock; RemoveLockReference frees the
    /// lock handle when this falls to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockRefCount;

    /// <summary>
    /// Capacity of the per-domain list in entries, set to 32 by _initatexit_app_domain to match its
    /// 256-byte block.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Windows pointer decoding, the inverse of EncodePointer; the exit-list begin and end fields
    /// hold encoded values and must be decoded before they are treated as addresses.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "DecodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Windows pointer encoding with a per-process value, so the stored form differs from the raw
    /// address; _initatexit_m and _initatexit_app_domain store only encoded list pointers.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "EncodePointer")]
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    [DllImport("msvcp140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_Xlength_error@std@@YAXPEBD@Z", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ThrowLengthError(sbyte* param_0);

    /// <summary>
    /// C runtime memmove, which copies correctly even when the ranges overlap; CopyChars,
    /// CopyWideChars and wmemmove pass it byte counts, not element counts.
    /// </summary>
    [DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "memmove", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* param_0, void* param_1, ulong param_2);

    [DllImport("msvcp140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_Xout_of_range@std@@YAXPEBD@Z", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ThrowOutOfRange(sbyte* param_0);

    [DllImport("msvcp140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_Xbad_alloc@std@@YAXXZ", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ThrowBadAlloc();

    /// <summary>
    /// Bound to malloc, so a block from this entry point has to be released through one of the
    /// bindings to free below.
    /// </summary>
    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "malloc", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(ulong param_0);

    [DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxUnregisterExceptionObject", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* param_0, int param_1);

    [DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxQueryExceptionSize", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int __CxxQueryExceptionSize();

    [DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxDetectRethrow", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxDetectRethrow(void* param_0);

    [DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxRegisterExceptionObject", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxRegisterExceptionObject(void* param_0, void* param_1);

    [DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxExceptionFilter", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __CxxExceptionFilter(void* param_0, void* param_1, int param_2, void* param_3);

    [DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_CxxThrowException", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* param_0, _s__ThrowInfo* param_1);

    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_invalid_parameter_noinfo_noreturn", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    /// <summary>
    /// Bound to free, as are both DeleteArray overloads and the sized delete overload; the sized
    /// forms pass a second value that free itself does not take.
    /// </summary>
    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* param_0);

    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteArray(void* param_0, ulong param_1);

    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* param_0, ulong param_1);

    [DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__std_exception_destroy", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* param_0);

    [DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__std_exception_copy", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* param_0, __std_exception_data* param_1);

    /// <summary>
    /// Windows conversion from UTF-16 to a multibyte code page; the eight parameters follow the
    /// native signature in order.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "WideCharToMultiByte", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int WideCharToMultiByte(uint param_0, uint param_1, char* param_2, int param_3, sbyte* param_4, int param_5, sbyte* param_6, int* param_7);

    /// <summary>
    /// Also bound to malloc; AllocateBuffer stores its result, and FreeBuffer later returns that
    /// block through DeleteArray, which reaches free.
    /// </summary>
    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "malloc", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* NewArray(ulong param_0);

    [DllImport("msvcp140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?__ExceptionPtrDestroy@@YAXPEAX@Z", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrDestroy(void* param_0);

    [DllImport("msvcp140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?__ExceptionPtrCopy@@YAXPEAXPEBX@Z", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrCopy(void* param_0, void* param_1);

    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeleteArray(void* param_0);

    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_cexit", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    /// <summary>
    /// Windows Sleep; the argument is a duration in milliseconds.
    /// </summary>
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Sleep", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint param_0);

    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "abort", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__FrameUnwindFilter", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* param_0);

    [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "terminate", ExactSpelling = false, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    /// <summary>
    /// Encodes with no byte-order mark and no terminator: "héllo" gives 6 bytes because é takes
    /// two. A null string makes Encoding.GetBytes throw ArgumentNullException.
    /// </summary>
    internal static byte[] GetUtf8Bytes(string @string)
    {
        return Encoding.UTF8.GetBytes(@string);
    }

    /// <summary>
    /// Hands back the pointer it was given. The allocators here carry no state the code reads, so
    /// the select, copy, convert, forward and move helpers in this class return an existing pointer
    /// rather than building a new allocator.
    /// </summary>
    internal static unsafe std.allocator_char* SelectCharAllocator(std.allocator_char* s)
    {
        return s;
    }

    internal static unsafe std.allocator_char_of_pair* SelectPairAllocator(std.allocator_char_of_pair* s)
    {
        return s;
    }

    internal static unsafe std._String_val_char._Bxty* SelectCharBuffer(std._String_val_char._Bxty* s)
    {
        return s;
    }

    /// <summary>
    /// Copies _Count bytes from _First2 to _First1 and returns _First1. A zero count skips memmove
    /// and returns the destination untouched; otherwise memmove's result, which is also the
    /// destination, is returned. Example: _Count 4 moves exactly 4 bytes, even when the two ranges
    /// overlap.
    /// </summary>
    internal static unsafe sbyte* CopyChars(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        sbyte* s;

        if (_Count == 0uL)
        {
            s = _First1;
        } 
        else
        {
            s = (sbyte*) memmove(_First1, _First2, _Count);
        }

        return s;
    }

    /// <summary>
    /// This limit and the two that follow report ulong.MaxValue; StringMaxSize reports one less
    /// than these.
    /// </summary>
    internal static unsafe ulong CharAllocatorMaxSize(std.allocator_char* s)
    {
        return ulong.MaxValue;
    }

    internal static unsafe ulong CharTraitsMaxSize(std.allocator_char* _Al)
    {
        return ulong.MaxValue;
    }

    internal static unsafe ulong PairAllocatorMaxSize(std.allocator_char_of_pair* s, std._Nil param_1)
    {
        return ulong.MaxValue;
    }

    /// <summary>
    /// Reinterprets the compressed pair's address as its allocator. The code treats the pair, its
    /// allocator, its string value and its buffer as sharing one address, which is why this cast
    /// and the others like it return s unchanged.
    /// </summary>
    internal static unsafe std.allocator_char_of_pair* PairAllocator(std._Compressed_pair_char* s)
    {
        return (std.allocator_char_of_pair*) s;
    }

    internal static unsafe std.allocator_char_of_pair* ConstPairAllocator(std._Compressed_pair_char_const* s)
    {
        return (std.allocator_char_of_pair*) s;
    }

    /// <summary>
    /// 18446744073709551614 is ulong.MaxValue minus 1, one below the byte-allocator limits above.
    /// </summary>
    internal static unsafe ulong StringMaxSize(std.@string* s)
    {
        return 18446744073709551614uL;
    }

    /// <summary>
    /// The element size is 1, so _Count chars request _Count bytes; every Allocate call in this
    /// class passes true as the third argument.
    /// </summary>
    internal static unsafe sbyte* AllocateChars(std.allocator_char* s, ulong _Count)
    {
        return (sbyte*) Allocate(_Count, 1uL, true);
    }

    internal static unsafe sbyte* AllocatePairChars(std.allocator_char_of_pair* s, ulong _Count)
    {
        return (sbyte*) Allocate(_Count, 1uL, true);
    }

    /// <summary>
    /// Placement form: allocates nothing and returns _Where, and _Size is never read.
    /// </summary>
    internal static unsafe void* @new(ulong _Size, void* _Where)
    {
        return _Where;
    }

    /// <summary>
    /// Copies the 8-byte pointer value stored at t into the slot at _Ptr. A null _Ptr skips the
    /// write, so constructing into no storage does nothing. The traits, pair and wide variants
    /// below follow the same rule.
    /// </summary>
    internal static unsafe void ConstructCharPointer(std.allocator_char* s, sbyte** _Ptr, sbyte** t)
    {
        if (_Ptr != null)
        {
            *((long*) _Ptr) = *((long*) t);
        }
    }

    internal static unsafe void TraitsConstructCharPointer(std.allocator_char* _Al, sbyte** _Ptr, sbyte** s)
    {
        if (_Ptr != null)
        {
            *((long*) _Ptr) = *((long*) s);
        }
    }

    internal static unsafe sbyte** ForwardCharPointer(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void PairConstructCharPointer(std.allocator_char_of_pair* s, sbyte** _Ptr, sbyte** t)
    {
        if (_Ptr != null)
        {
            *((long*) _Ptr) = *((long*) t);
        }
    }

    /// <summary>
    /// Has an empty body, as does each Destroy helper in this class with no statements, so calling
    /// one before deallocating or reusing memory changes nothing.
    /// </summary>
    internal static unsafe void DestroyCharBuffer(std._String_val_char._Bxty* s)
    {
    }

    internal static unsafe void DestroyStringValue(std._String_val_char* s)
    {
    }

    internal static unsafe void DestroyPair(std._Compressed_pair_char* s)
    {
    }

    internal static unsafe void DestroyConstPair(std._Compressed_pair_char_const* s)
    {
    }

    internal static unsafe void DestroyCharPointer(std.allocator_char* s, sbyte** _Ptr)
    {
    }

    internal static unsafe void TraitsDestroyCharPointer(std.allocator_char* _Al, sbyte** _Ptr)
    {
    }

    internal static unsafe void PairDestroyCharPointer(std.allocator_char_of_pair* s, sbyte** _Ptr)
    {
    }

    internal static unsafe sbyte** AddressOfCharPointer(sbyte** _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Reads the constant pair's address as the string's buffer union, on the same shared-address
    /// layout as the other pair casts.
    /// </summary>
    internal static unsafe std._String_val_char._Bxty* ConstPairCharBuffer(std._Compressed_pair_char_const* s)
    {
        return (std._String_val_char._Bxty*) s;
    }

    /// <summary>
    /// Hands _Ptr and _Count to Deallocate with element size 1, mirroring AllocateChars, so the
    /// count passed here is a byte count.
    /// </summary>
    internal static unsafe void DeallocateChars(std.allocator_char* s, sbyte* _Ptr, ulong _Count)
    {
        Deallocate(_Ptr, _Count, 1uL);
    }

    internal static unsafe void PairDeallocateChars(std.allocator_char_of_pair* s, sbyte* _Ptr, ulong _Count)
    {
        Deallocate(_Ptr, _Count, 1uL);
    }

    internal static unsafe std.allocator_char_of_pair* PairAllocatorOf(std._Compressed_pair_char* s)
    {
        return (std.allocator_char_of_pair*) s;
    }

    internal static unsafe std.allocator_char_of_pair* ConstPairAllocatorOf(std._Compressed_pair_char_const* s)
    {
        return (std.allocator_char_of_pair*) s;
    }

    internal static unsafe std._String_val_char* PairStringValue(std._Compressed_pair_char* s)
    {
        return (std._String_val_char*) s;
    }

    internal static unsafe std._String_val_char* ConstPairStringValue(std._Compressed_pair_char_const* s)
    {
        return (std._String_val_char*) s;
    }

    internal static unsafe void AssignChar(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal static unsafe sbyte* UnfancyCharPointer(sbyte* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe std._String_val_char* PairStringValueOf(std._Compressed_pair_char* s)
    {
        return (std._String_val_char*) s;
    }

    internal static unsafe std._String_val_char* ConstPairStringValueOf(std._Compressed_pair_char_const* s)
    {
        return (std._String_val_char*) s;
    }

    /// <summary>
    /// Copy assignment that returns s without reading param_1, so nothing is copied across.
    /// </summary>
    internal static unsafe IAuthorization* CopyAuthorizationInterface(IAuthorization* s, IAuthorization* param_1)
    {
        return s;
    }

    /// <summary>
    /// Runs DestroyAuthorization, then frees the 16-byte block only when bit 0 of param_1 is set.
    /// Flags 1 destroy and free; flags 0 destroy only, leaving the memory to its owner. s is
    /// returned in both cases, even after it was freed.
    /// </summary>
    internal static unsafe void* DeleteAuthorization(WebUtil.Native.Authorization* s, uint param_1)
    {
        DestroyAuthorization(s);

        if ((param_1 & 1u) != 0)
        {
            delete(s, 16uL);
        }

        return s;
    }

    /// <summary>
    /// Like AssignHelpers below, returns s and ignores param_1.
    /// </summary>
    internal static unsafe WebUtil.Native.Helpers* CopyHelpers(WebUtil.Native.Helpers* s, WebUtil.Native.Helpers* param_1)
    {
        return s;
    }

    internal static unsafe WebUtil.Native.Helpers* AssignHelpers(WebUtil.Native.Helpers* s, WebUtil.Native.Helpers* param_1)
    {
        return s;
    }

    /// <summary>
    /// Reads the managed Authorization through the GCHandle in the first pointer-sized field of the
    /// AuthorizationImpl and forwards CancelSignIn to it. The handle must already be allocated, and
    /// a null target makes the call throw NullReferenceException.
    /// </summary>
    internal static unsafe void CancelSignIn(WebUtil.Native.AuthorizationImpl* s)
    {
        GetAuthorizationTarget((gcroot_Authorization*) s).CancelSignIn();
    }

    /// <summary>
    /// Replaces the adapter held by the slot. Passing the instance already held does nothing, so
    /// resetting to the current value never disposes it. Otherwise the current target, if non-null
    /// and IDisposable, is disposed first, and then the existing handle is repointed at _new_ptr.
    /// Passing null disposes the old target and leaves the handle allocated but empty.
    /// </summary>
    internal static unsafe void ResetResponseCallback(auto_gcroot_ResponseCallbackAdapter* s, ResponseCallbackAdapter _new_ptr)
    {
        if (GetResponseCallbackTarget((gcroot_ResponseCallbackAdapter*) s) != _new_ptr)
        {
            if (GetResponseCallbackTarget((gcroot_ResponseCallbackAdapter*) s) != null)
            {
                // An adapter that does not implement IDisposable is dropped without disposal; the
                // handle still moves to the new target.
                var disposable = GetResponseCallbackTarget((gcroot_ResponseCallbackAdapter*) s) as IDisposable;

                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            SetResponseCallbackTarget((gcroot_ResponseCallbackAdapter*) s, _new_ptr);
        }
    }

    /// <summary>
    /// Returns the current target, or null after a reset to null; ResponseCallbackMember below
    /// returns the same value.
    /// </summary>
    internal static unsafe ResponseCallbackAdapter GetResponseCallback(auto_gcroot_ResponseCallbackAdapter* s)
    {
        return GetResponseCallbackTarget((gcroot_ResponseCallbackAdapter*) s);
    }

    internal static unsafe ResponseCallbackAdapter ResponseCallbackMember(auto_gcroot_ResponseCallbackAdapter* s)
    {
        return GetResponseCallbackTarget((gcroot_ResponseCallbackAdapter*) s);
    }

    /// <summary>
    /// Allocates a new normal GCHandle for _ptr and writes it over the slot without freeing
    /// whatever was there, so the slot must not hold a handle that still needs freeing. The handle
    /// keeps _ptr reachable until it is freed.
    /// </summary>
    internal static unsafe auto_gcroot_ResponseCallbackAdapter* InitResponseCallback(auto_gcroot_ResponseCallbackAdapter* s, ResponseCallbackAdapter _ptr)
    {
        var ptr = (IntPtr) GCHandle.Alloc(_ptr);
        *((void**) s) = ptr.ToPointer();
        return s;
    }

    /// <summary>
    /// Same rules as ResetResponseCallback for the authorization-callback slot: same instance does
    /// nothing, the old IDisposable target is disposed, then the handle is repointed.
    /// </summary>
    internal static unsafe void ResetAuthorizationCallback(auto_gcroot_AuthorizationCallbackAdapter* s, AuthorizationCallbackAdapter _new_ptr)
    {
        if (GetAuthorizationCallbackTarget((gcroot_AuthorizationCallbackAdapter*) s) != _new_ptr)
        {
            if (GetAuthorizationCallbackTarget((gcroot_AuthorizationCallbackAdapter*) s) != null)
            {
                var disposable = GetAuthorizationCallbackTarget((gcroot_AuthorizationCallbackAdapter*) s) as IDisposable;

                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            SetAuthorizationCallbackTarget((gcroot_AuthorizationCallbackAdapter*) s, _new_ptr);
        }
    }

    internal static unsafe AuthorizationCallbackAdapter GetAuthorizationCallback(auto_gcroot_AuthorizationCallbackAdapter* s)
    {
        return GetAuthorizationCallbackTarget((gcroot_AuthorizationCallbackAdapter*) s);
    }

    internal static unsafe AuthorizationCallbackAdapter AuthorizationCallbackMember(auto_gcroot_AuthorizationCallbackAdapter* s)
    {
        return GetAuthorizationCallbackTarget((gcroot_AuthorizationCallbackAdapter*) s);
    }

    /// <summary>
    /// Same rule as InitResponseCallback: the slot is overwritten with a fresh handle, and any
    /// earlier handle in it is not released here.
    /// </summary>
    internal static unsafe auto_gcroot_AuthorizationCallbackAdapter* InitAuthorizationCallback(auto_gcroot_AuthorizationCallbackAdapter* s, AuthorizationCallbackAdapter _ptr)
    {
        var ptr = (IntPtr) GCHandle.Alloc(_ptr);
        *((void**) s) = ptr.ToPointer();
        return s;
    }

    /// <summary>
    /// Authorization converts to IDisposable directly, so the old target is disposed whenever it is
    /// non-null and differs from _new_ptr.
    /// </summary>
    internal static unsafe void ResetAuthorization(auto_gcroot_Authorization* s, Authorization _new_ptr)
    {
        if (GetAuthorizationTarget((gcroot_Authorization*) s) != _new_ptr)
        {
            if (GetAuthorizationTarget((gcroot_Authorization*) s) != null)
            {
                IDisposable disposable = GetAuthorizationTarget((gcroot_Authorization*) s);

                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            SetAuthorizationTarget((gcroot_Authorization*) s, _new_ptr);
        }
    }

    internal static unsafe Authorization GetAuthorization(auto_gcroot_Authorization* s)
    {
        return GetAuthorizationTarget((gcroot_Authorization*) s);
    }

    /// <summary>
    /// Allocates the handle that GetAuthorization, ResetAuthorization and CancelSignIn later read
    /// through this slot, so it must run before any of them.
    /// </summary>
    internal static unsafe auto_gcroot_Authorization* InitAuthorization(auto_gcroot_Authorization* s, Authorization _ptr)
    {
        var ptr = (IntPtr) GCHandle.Alloc(_ptr);
        *((void**) s) = ptr.ToPointer();
        return s;
    }

    /// <summary>
    /// Reads the pointer-sized slot at s as a GCHandle and returns its target cast to the adapter
    /// type. The slot must hold a live handle from an Alloc or Init method, and a target of another
    /// type makes the cast throw InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe ResponseCallbackAdapter GetResponseCallbackTarget(gcroot_ResponseCallbackAdapter* s)
    {
        var intPtr = new IntPtr(*((void**) s));
        var handle = (GCHandle) intPtr;
        return (ResponseCallbackAdapter) handle.Target;
    }

    /// <summary>
    /// Changes the target of the existing handle in place; the slot's stored value does not change,
    /// so every native copy of the slot sees the new object.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe gcroot_ResponseCallbackAdapter* SetResponseCallbackTarget(gcroot_ResponseCallbackAdapter* s, ResponseCallbackAdapter t)
    {
        var intPtr = new IntPtr(*((void**) s));
        var handle = (GCHandle) intPtr;
        handle.Target = t;
        return s;
    }

    /// <summary>
    /// Releases the handle and zeroes the slot; after this, the slot needs a new Alloc or Init
    /// before any Get, Set or Free.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeResponseCallbackHandle(gcroot_ResponseCallbackAdapter* s)
    {
        var intPtr = new IntPtr(*((void**) s));
        var handle = (GCHandle) intPtr;
        handle.Free();
        *((void**) s) = null;
    }

    /// <summary>
    /// Same as InitResponseCallback but takes the plain slot type; the slot's previous contents are
    /// overwritten.
    /// </summary>
    internal static unsafe gcroot_ResponseCallbackAdapter* AllocResponseCallbackHandle(gcroot_ResponseCallbackAdapter* s, ResponseCallbackAdapter t)
    {
        var intPtr = (IntPtr) GCHandle.Alloc(t);
        *((void**) s) = intPtr.ToPointer();
        return s;
    }

    /// <summary>
    /// True when the slot's target is non-null. The int and byte steps only produce that bool,
    /// which is marshalled as a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasResponseCallback(auto_gcroot_ResponseCallbackAdapter* s)
    {
        int obj;

        if (GetResponseCallbackTarget((gcroot_ResponseCallbackAdapter*) s) == null)
        {
            obj = 0;
        }
        else
        {
            obj = 1;
        }

        return (byte) obj != 0;
    }

    /// <summary>
    /// Authorization-callback counterpart of GetResponseCallbackTarget, with the same live-handle
    /// precondition and cast rule.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe AuthorizationCallbackAdapter GetAuthorizationCallbackTarget(gcroot_AuthorizationCallbackAdapter* s)
    {
        var intPtr = new IntPtr(*((void**) s));
        var handle = (GCHandle) intPtr;
        return (AuthorizationCallbackAdapter) handle.Target;
    }

    /// <summary>
    /// Repoints the existing handle, so the slot value and any native copies of it stay valid.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe gcroot_AuthorizationCallbackAdapter* SetAuthorizationCallbackTarget(gcroot_AuthorizationCallbackAdapter* s, AuthorizationCallbackAdapter t)
    {
        var intPtr = new IntPtr(*((void**) s));
        var handle = (GCHandle) intPtr;
        handle.Target = t;
        return s;
    }

    /// <summary>
    /// Frees the handle and nulls the slot; reuse needs a new allocation first.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeAuthorizationCallbackHandle(gcroot_AuthorizationCallbackAdapter* s)
    {
        var intPtr = new IntPtr(*((void**) s));
        var handle = (GCHandle) intPtr;
        handle.Free();
        *((void**) s) = null;
    }

    internal static unsafe gcroot_AuthorizationCallbackAdapter* AllocAuthorizationCallbackHandle(gcroot_AuthorizationCallbackAdapter* s, AuthorizationCallbackAdapter t)
    {
        var intPtr = (IntPtr) GCHandle.Alloc(t);
        *((void**) s) = intPtr.ToPointer();
        return s;
    }

    /// <summary>
    /// Returns true only for a non-null target; an empty but allocated handle gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasAuthorizationCallback(auto_gcroot_AuthorizationCallbackAdapter* s)
    {
        int obj;

        if (GetAuthorizationCallbackTarget((gcroot_AuthorizationCallbackAdapter*) s) == null)
        {
            obj = 0;
        } 
        else
        {
            obj = 1;
        }

        return (byte) obj != 0;
    }

    /// <summary>
    /// Reads the Authorization stored in the slot's GCHandle; CancelSignIn and the Authorization
    /// Reset, Get and Has helpers all go through here.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe Authorization GetAuthorizationTarget(gcroot_Authorization* s)
    {
        var intPtr = new IntPtr(*((void**) s));
        var handle = (GCHandle) intPtr;
        return (Authorization) handle.Target;
    }

    /// <summary>
    /// Repoints the handle in place; ResetAuthorization calls this only after disposing a different
    /// previous target.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe gcroot_Authorization* SetAuthorizationTarget(gcroot_Authorization* s, Authorization t)
    {
        var intPtr = new IntPtr(*((void**) s));
        var handle = (GCHandle) intPtr;
        handle.Target = t;
        return s;
    }

    /// <summary>
    /// Releases the Authorization handle and zeroes the slot, making it unusable until reallocated.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeAuthorizationHandle(gcroot_Authorization* s)
    {
        var intPtr = new IntPtr(*((void**) s));
        var handle = (GCHandle) intPtr;
        handle.Free();
        *((void**) s) = null;
    }

    internal static unsafe gcroot_Authorization* AllocAuthorizationHandle(gcroot_Authorization* s, Authorization t)
    {
        var intPtr = (IntPtr) GCHandle.Alloc(t);
        *((void**) s) = intPtr.ToPointer();
        return s;
    }

    /// <summary>
    /// Returns true when an Authorization is attached, false after a reset to null.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasAuthorization(auto_gcroot_Authorization* s)
    {
        int obj;

        if (GetAuthorizationTarget((gcroot_Authorization*) s) == null)
        {
            obj = 0;
        } 
        else
        {
            obj = 1;
        }

        return (byte) obj != 0;
    }

    /// <summary>
    /// Decodes with Encoding.UTF8, which replaces invalid byte sequences with U+FFFD instead of
    /// throwing; applying it to GetUtf8Bytes output gives back the original string.
    /// </summary>
    internal static string FromUtf8Bytes(byte[] bytes)
    {
        return Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Delegates entirely to MarshalStdString.
    /// </summary>
    internal static unsafe string ToManagedString(std.@string* @string)
    {
        return MarshalStdString(@string);
    }

    internal static unsafe std.allocator_char_of_pair* ForwardPairAllocator(std.allocator_char_of_pair* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.allocator_char_of_pair* CopyPairAllocator(std.allocator_char_of_pair* s, std.allocator_char_of_pair* _Right)
    {
        return s;
    }

    internal static unsafe std.allocator_char_of_pair* MovePairAllocator(std.allocator_char_of_pair* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.allocator_char* ForwardCharAllocator(std.allocator_char* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Converting from a char allocator to the pair allocator returns s and ignores _Right.
    /// </summary>
    internal static unsafe std.allocator_char_of_pair* ConvertPairAllocator(std.allocator_char_of_pair* s, std.allocator_char* _Right)
    {
        return s;
    }

    internal static unsafe std.allocator_char* CopyCharAllocator(std.allocator_char* s, std.allocator_char* param_1)
    {
        return s;
    }

    internal static unsafe std.allocator_char* ConvertCharAllocator(std.allocator_char* s, std.allocator_char* _Al)
    {
        return s;
    }

    /// <summary>
    /// Returns t rather than s; param_2 is not read.
    /// </summary>
    internal static unsafe std.allocator_char_of_pair* SelectPairAllocatorOnCopy(std.allocator_char_of_pair* s, std.allocator_char_of_pair* t, std._Nil param_2)
    {
        return t;
    }

    /// <summary>
    /// Passes IPAddress.Loopback to Helpers.FindRandomPort and returns its result unchanged.
    /// </summary>
    internal static int FindRandomLoopbackPort()
    {
        return Helpers.FindRandomPort(IPAddress.Loopback);
    }

    /// <summary>
    /// Hands the exception_ptr to the runtime's destroy routine, which owns the release of whatever
    /// it refers to.
    /// </summary>
    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* s)
    {
        __ExceptionPtrDestroy(s);
    }

    /// <summary>
    /// Copies _Rhs into s through the runtime and returns s so that calls can chain.
    /// </summary>
    internal static unsafe std.exception_ptr* CopyExceptionPtr(std.exception_ptr* s, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy(s, _Rhs);
        return s;
    }

    /// <summary>
    /// _N counts UTF-16 units, so it is doubled into bytes: _N = 5 moves 10 bytes. Unlike
    /// CopyWideChars, a zero count still calls memmove, with 0 bytes.
    /// </summary>
    internal static unsafe char* wmemmove(char* _S1, char* _S2, ulong _N)
    {
        return (char*) memmove(_S1, _S2, _N * 2uL);
    }

    /// <summary>
    /// Same as CopyChars, but in 2-byte units: a count of 3 moves 6 bytes. A count of 0 returns
    /// _First1 without touching memory.
    /// </summary>
    internal static unsafe char* CopyWideChars(char* _First1, char* _First2, ulong _Count)
    {
        char* s;

        if (_Count == 0uL)
        {
            s = _First1;
        }
        else
        {
            s = (char*) memmove(_First1, _First2, _Count * 2uL);
        }

        return s;
    }

    internal static unsafe void AssignWideChar(char* _Left, char* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// The new container base starts with its first pointer-sized field zeroed, and nothing is
    /// taken from param_1.
    /// </summary>
    internal static unsafe std._Container_base12* CopyContainerBase(std._Container_base12* s, std._Container_base12* param_1)
    {
        *((long*) s) = 0;
        return s;
    }

    /// <summary>
    /// Copies the parent's first pointer-sized field into the iterator; a null parent leaves the
    /// iterator unchanged.
    /// </summary>
    internal static unsafe void AdoptContainer(std._Iterator_base12* s, std._Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            *((long*) s) = *((long*) _Parent);
        }
    }

    internal static unsafe std.cm* CopyStdValue(std.cm* s, std.cm* param_1)
    {
        return s;
    }

    /// <summary>
    /// Counts above int.MaxValue throw before any read, because the string constructor takes an int
    /// length. Count 5 copies 5 UTF-16 units from _src; count 0 gives an empty string.
    /// </summary>
    internal static unsafe string MarshalWideString(char* _src, ulong _count)
    {
        if (_count > int.MaxValue)
        {
            throw new ArgumentOutOfRangeException("Size of string exceeds INT_MAX.");
        }

        return new string(_src, 0, (int) _count);
    }

    /// <summary>
    /// Returns the buffer and zeroes the slot, so ownership passes to the caller; a later
    /// FreeBuffer then passes null to free, which does nothing.
    /// </summary>
    internal static unsafe sbyte* ReleaseBuffer(msclr.interop.details.char_buffer_char* s)
    {
        var ptr = *((sbyte**) s);
        *((long*) s) = 0;
        return ptr;
    }

    internal static unsafe sbyte* GetBuffer(msclr.interop.details.char_buffer_char* s)
    {
        return *((sbyte**) s);
    }

    /// <summary>
    /// Frees whatever the slot holds but does not clear it, so the slot must not be freed twice
    /// without a new AllocateBuffer.
    /// </summary>
    internal static unsafe void FreeBuffer(msclr.interop.details.char_buffer_char* s)
    {
        DeleteArray(*((void**) s));
    }

    /// <summary>
    /// Stores a malloc block of _size bytes in the slot, overwriting the previous pointer, and
    /// returns s.
    /// </summary>
    internal static unsafe msclr.interop.details.char_buffer_char* AllocateBuffer(msclr.interop.details.char_buffer_char* s, ulong _size)
    {
        *((void**) s) = NewArray(_size);
        return s;
    }

    internal static unsafe void DestroyWidePair(std._Compressed_pair_wchar_t* s)
    {
    }

    internal static unsafe void DestroyConstWidePair(std._Compressed_pair_wchar_t_const* s)
    {
    }

    internal static unsafe void DestroyWideStringValue(std._String_val_wchar_t* s)
    {
    }

    internal static unsafe void DestroyWideBuffer(std._String_val_wchar_t._Bxty* s)
    {
    }

    /// <summary>
    /// Reads the wide pair's address as its allocator, on the same shared-address layout as the
    /// byte-string pair casts.
    /// </summary>
    internal static unsafe std.allocator_wchar_t_of_pair* WidePairAllocator(std._Compressed_pair_wchar_t* s)
    {
        return (std.allocator_wchar_t_of_pair*) s;
    }

    internal static unsafe std.allocator_wchar_t_of_pair* ConstWidePairAllocator(std._Compressed_pair_wchar_t_const* s)
    {
        return (std.allocator_wchar_t_of_pair*) s;
    }

    /// <summary>
    /// Element size 2, so _Count is in UTF-16 units, not bytes.
    /// </summary>
    internal static unsafe void DeallocateWideChars(std.allocator_wchar_t_of_pair* s, char* _Ptr, ulong _Count)
    {
        Deallocate(_Ptr, _Count, 2uL);
    }

    internal static unsafe std._String_val_wchar_t._Bxty* WidePairBuffer(std._Compressed_pair_wchar_t* s)
    {
        return (std._String_val_wchar_t._Bxty*) s;
    }

    internal static unsafe std._String_val_wchar_t* WidePairStringValue(std._Compressed_pair_wchar_t* s)
    {
        return (std._String_val_wchar_t*) s;
    }

    internal static unsafe std._String_val_wchar_t* ConstWidePairStringValue(std._Compressed_pair_wchar_t_const* s)
    {
        return (std._String_val_wchar_t*) s;
    }

    internal static unsafe std._String_val_wchar_t* WidePairStringValueOf(std._Compressed_pair_wchar_t* s)
    {
        return (std._String_val_wchar_t*) s;
    }

    internal static unsafe std.allocator_wchar_t_of_pair* WidePairAllocatorOf(std._Compressed_pair_wchar_t* s)
    {
        return (std.allocator_wchar_t_of_pair*) s;
    }

    /// <summary>
    /// 9223372036854775806 is long.MaxValue minus 1, one below the wide allocator limits;
    /// long.MaxValue elements of 2 bytes total 18446744073709551614 bytes, which still fits in a
    /// ulong.
    /// </summary>
    internal static unsafe ulong WideStringMaxSize(std.wstring* s)
    {
        return 9223372036854775806uL;
    }

    internal static unsafe void WideTraitsDeallocate(std.allocator_wchar_t* s, char* _Ptr, ulong _Count)
    {
        Deallocate(_Ptr, _Count, 2uL);
    }

    internal static unsafe std.allocator_wchar_t* CopyWideAllocator(std.allocator_wchar_t* s, std.allocator_wchar_t* param_1)
    {
        return s;
    }

    internal static unsafe std._String_val_wchar_t* ConstWidePairStringValueOf(std._Compressed_pair_wchar_t_const* s)
    {
        return (std._String_val_wchar_t*) s;
    }

    internal static unsafe std.allocator_wchar_t_of_pair* ConstWidePairAllocatorOf(std._Compressed_pair_wchar_t_const* s)
    {
        return (std.allocator_wchar_t_of_pair*) s;
    }

    /// <summary>
    /// long.MaxValue, the same limit reported by WideTraitsMaxSize and WideAllocatorMaxSize.
    /// </summary>
    internal static unsafe ulong WidePairAllocatorMaxSize(std.allocator_wchar_t_of_pair* s, std._Nil param_1)
    {
        return 9223372036854775807uL;
    }

    /// <summary>
    /// Element size 2: a request for 10 chars becomes Allocate(10, 2, true).
    /// </summary>
    internal static unsafe char* AllocateWideChars(std.allocator_wchar_t_of_pair* s, ulong _Count)
    {
        return (char*) Allocate(_Count, 2uL, true);
    }

    internal static unsafe ulong WideTraitsMaxSize(std.allocator_wchar_t* _Al)
    {
        return 9223372036854775807uL;
    }

    internal static unsafe char* AllocateWideTraitsChars(std.allocator_wchar_t* s, ulong _Count)
    {
        return (char*) Allocate(_Count, 2uL, true);
    }

    internal static unsafe ulong WideAllocatorMaxSize(std.allocator_wchar_t* s)
    {
        return 9223372036854775807uL;
    }

    internal static unsafe std.allocator_wchar_t_of_pair* ForwardWidePairAllocator(std.allocator_wchar_t_of_pair* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.wstring* ForwardWideString(std.wstring* _Arg)
    {
        return _Arg;
    }

    internal static unsafe char** AddressOfWideCharPointer(char** _Val)
    {
        return _Val;
    }

    internal static unsafe void DestroyWideCharPointer(std.allocator_wchar_t_of_pair* s, char** _Ptr)
    {
    }

    internal static unsafe char* UnfancyWideCharPointer(char* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// Same null-guarded 8-byte pointer copy as ConstructCharPointer, for wide-string pointers.
    /// </summary>
    internal static unsafe void ConstructWideCharPointer(std.allocator_wchar_t_of_pair* s, char** _Ptr, char** t)
    {
        if (_Ptr != null)
        {
            *((long*) _Ptr) = *((long*) t);
        }
    }

    internal static unsafe std.allocator_wchar_t_of_pair* SelectWidePairAllocator(std.allocator_wchar_t_of_pair* s)
    {
        return s;
    }

    internal static unsafe std.allocator_wchar_t* SelectWideAllocator(std.allocator_wchar_t* s)
    {
        return s;
    }

    internal static unsafe std._String_val_wchar_t._Bxty* SelectWideBuffer(std._String_val_wchar_t._Bxty* s)
    {
        return s;
    }

    internal static unsafe std.allocator_wchar_t_of_pair* MoveWidePairAllocator(std.allocator_wchar_t_of_pair* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void WideTraitsDestroyCharPointer(std.allocator_wchar_t* _Al, char** _Ptr)
    {
    }

    internal static unsafe char** ForwardWideCharPointer(char** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Traits form of the same guarded copy: a null _Ptr writes nothing.
    /// </summary>
    internal static unsafe void WideTraitsConstructCharPointer(std.allocator_wchar_t* _Al, char** _Ptr, char** s)
    {
        if (_Ptr != null)
        {
            *((long*) _Ptr) = *((long*) s);
        }
    }

    internal static unsafe std.allocator_wchar_t_of_pair* CopyWidePairAllocator(std.allocator_wchar_t_of_pair* s, std.allocator_wchar_t_of_pair* param_1)
    {
        return s;
    }

    internal static unsafe void WideAllocatorDestroyCharPointer(std.allocator_wchar_t* s, char** _Ptr)
    {
    }

    /// <summary>
    /// Same guarded pointer copy, for the plain wide allocator.
    /// </summary>
    internal static unsafe void WideAllocatorConstructCharPointer(std.allocator_wchar_t* s, char** _Ptr, char** t)
    {
        if (_Ptr != null)
        {
            *((long*) _Ptr) = *((long*) t);
        }
    }

    /// <summary>
    /// Same pattern as DeleteAuthorization: always destroys, frees the 24-byte block only when bit
    /// 0 of param_1 is set, and returns s either way.
    /// </summary>
    internal static unsafe void* DeleteAuthorizationImpl(WebUtil.Native.AuthorizationImpl* s, uint param_1)
    {
        DestroyAuthorizationImpl(s);

        if ((param_1 & 1u) != 0)
        {
            delete(s, 24uL);
        }

        return s;
    }

    /// <summary>
    /// Carries both the exception that stopped loading and the one raised while cleaning up after
    /// it, so neither is lost to the caller.
    /// </summary>
    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// Wraps the stage message in ModuleLoadException; the overload below also keeps the causing
    /// exception as the inner exception.
    /// </summary>
    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to the module uninitializer's list; InitializeUninitializer uses this to
    /// register DomainUnload.
    /// </summary>
    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// True only when __scrt_native_dllmain_reason is above 1; the values 0 and 1 give false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        return __scrt_native_dllmain_reason > 1u;
    }

    [SecuritySafeCritical]
    internal static unsafe int KeepAliveCookie(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this is true when per-process setup exists but has
    /// not run, or when native setup exists, was not run from the static constructor, and native
    /// startup is still uninitialized.
    /// </summary>
    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsNativeInitialization()
    {
        return HasPerProcess() && !defaultDomainInitializedPerProcess || HasNative() && !defaultDomainInitializedNativeFromCctor && __scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_native_startup_uninitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsPerProcessInitialized()
    {
        return perProcessInitialized;
    }

    /// <summary>
    /// Each Reset method here clears one state field, and none of them takes the lock.
    /// </summary>
    internal static void ResetDomainInitialized()
    {
        domainInitialized = 0;
    }

    internal static void ResetDomainUnloaded()
    {
        domainUnloaded = 0;
    }

    internal static void ResetIsDefaultDomain()
    {
        isDefaultDomain = false;
    }

    internal static void ResetPerProcessProgress()
    {
        perProcessProgress = default(CrtImplementationDetails.Progress);
    }

    internal static void ResetVtablesProgress()
    {
        vtablesProgress = default(CrtImplementationDetails.Progress);
    }

    internal static void ResetPerAppDomainProgress()
    {
        perAppDomainProgress = default(CrtImplementationDetails.Progress);
    }

    internal static void ResetNativeProgress()
    {
        nativeProgress = default(CrtImplementationDetails.Progress);
    }

    /// <summary>
    /// Records the stage message before running the step, so a failure inside
    /// InitializeDefaultDomain is reported with this text by InitializeLanguageSupport.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* s)
    {
        SetErrorMessage((gcroot_String*) s, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultDomain();
    }

    /// <summary>
    /// Sets the stage message first, then registers DomainUnload so that unloading the domain runs
    /// the teardown path.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* s)
    {
        SetErrorMessage((gcroot_String*) s, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new EventHandler(DomainUnload));
    }

    [SecurityCritical]
    internal static void RunAppExitCallbacks()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the process exit callbacks and clears the per-process flag. Only when native startup
    /// had completed does it call _cexit and reset the native startup state, so a domain that never
    /// started native code skips that step. It returns 0 in every case.
    /// </summary>
    [SecurityCritical]
    internal static unsafe int UninitializeDefaultDomain(void* cookie)
    {
        _exit_callback();

        defaultDomainInitializedPerProcess = false;

        if (defaultDomainInitializedNative)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_uninitialized;
            defaultDomainInitializedNative = false;
        }

        defaultDomainInitializedNativeFromCctor = false;
        return 0;
    }

    /// <summary>
    /// Guarded twice: it does nothing before the domain is initialized, and Interlocked.Exchange
    /// lets only the first of several notifications continue. Example: two concurrent notifications
    /// both find domainInitialized set, but only the one that reads 0 from the exchange decrements
    /// the count and runs callbacks.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    [SecurityCritical]
    internal static void DomainUnload(object sender, EventArgs e)
    {
        if (domainInitialized != 0)
        {
            if (Interlocked.Exchange(ref domainUnloaded, 1) == 0)
            {
                // The count is taken before the callbacks run, so this domain's own exit callbacks
                // finish before a last-domain teardown starts.
                var lastDomain = Interlocked.Decrement(ref allDomainsCount) == 0;

                RunAppExitCallbacks();

                if (lastDomain)
                {
                    UninitializeDefaultDomainIfNeeded();
                }
            }
        }
    }

    /// <summary>
    /// Undoes the domain count after a failed load: it decrements, runs app exit callbacks, and
    /// tears down default-domain state when no domains remain. An exception during this is rethrown
    /// together with innerException as a nested load failure.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void Cleanup(CrtImplementationDetails.LanguageSupport* s, Exception innerException)
    {
        try
        {
            var lastDomain = Interlocked.Decrement(ref allDomainsCount) == 0;

            RunAppExitCallbacks();

            if (lastDomain)
            {
                UninitializeDefaultDomainIfNeeded();
            }
        }
        catch (Exception ex)
        {
            ThrowNestedModuleLoadException(innerException, ex);
        }
    }

    /// <summary>
    /// Allocates an empty handle for the error message; it must run before
    /// InitializeLanguageSupport, because SetErrorMessage repoints this handle rather than creating
    /// one.
    /// </summary>
    [SecurityCritical]
    internal static unsafe CrtImplementationDetails.LanguageSupport* ConstructLanguageSupport(CrtImplementationDetails.LanguageSupport* s)
    {
        AllocErrorMessageHandle((gcroot_String*) s);
        return s;
    }

    /// <summary>
    /// Frees the error-message handle and nulls it; no Get or SetErrorMessage may follow on the
    /// same structure.
    /// </summary>
    [SecurityCritical]
    internal static unsafe void DestructLanguageSupport(CrtImplementationDetails.LanguageSupport* s)
    {
        FreeErrorMessageHandle((gcroot_String*) s);
    }

    /// <summary>
    /// Counts this domain, then runs the core initialization. On failure it undoes the count only
    /// if the increment really happened, then throws ModuleLoadException with whichever stage
    /// message was set last, keeping the original exception as the inner one.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void InitializeLanguageSupport(CrtImplementationDetails.LanguageSupport* s)
    {
        var domainCounted = false;

        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetErrorMessage((gcroot_String*) s, "The C++ module failed to load.\n");

            RuntimeHelpers.PrepareConstrainedRegions();
            // The empty try with the work in finally, inside a constrained region, keeps the
            // increment and the domainCounted flag from being split by an asynchronous
            // interruption, so the count and the flag stay consistent.
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref allDomainsCount);
                domainCounted = true;
            }

            InitializeLanguageSupportCore(s);
        }
        catch (Exception ex)
        {
            if (domainCounted)
            {
                Cleanup(s, ex);
            }

            // Later stages overwrite the message before they run, so the text thrown here names
            // the step that failed, not this method's first message.
            ThrowModuleLoadException(GetErrorMessage((gcroot_String*) s), ex);
        }
    }

    /// <summary>
    /// Returns the string held by the error-message handle, or null if no stage has set one yet.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe string GetErrorMessage(gcroot_String* s)
    {
        var intPtr = new IntPtr(*((void**) s));
        var handle = (GCHandle) intPtr;
        return (string) handle.Target;
    }

    /// <summary>
    /// Repoints the existing handle at the new message; the handle must come from
    /// AllocErrorMessageHandle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe gcroot_String* SetErrorMessage(gcroot_String* s, string t)
    {
        var intPtr = new IntPtr(*((void**) s));
        var handle = (GCHandle) intPtr;
        handle.Target = t;
        return s;
    }

    /// <summary>
    /// Releases the message handle and zeroes the slot so a stale handle is not read later.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeErrorMessageHandle(gcroot_String* s)
    {
        var intPtr = new IntPtr(*((void**) s));
        var handle = (GCHandle) intPtr;
        handle.Free();
        *((void**) s) = null;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe gcroot_String* AllocErrorMessageHandle(gcroot_String* s)
    {
        // GCHandle.Alloc accepts null, giving a live handle whose target can be set later by
        // SetErrorMessage.
        var intPtr = (IntPtr) GCHandle.Alloc(null);
        *((void**) s) = intPtr.ToPointer();
        return s;
    }

    /// <summary>
    /// Widens count to ulong and forwards to the overload that takes a ulong count; count must be
    /// non-negative, since a negative int converts to a very large ulong.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal static unsafe void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
    {
        __ehvec_dtor(ptr, size, (ulong) count, destructor);
    }

    /// <summary>
    /// Returns the lock's GCHandle boxed as a ValueType, or null when no lock handle has been
    /// stored.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe ValueType GetLockHandle()
    {
        if (lockHandle != null)
        {
            var intPtr = new IntPtr(lockHandle);
            return (ValueType) GCHandle.FromIntPtr(intPtr);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Clears lockHandle before AllocLockHandle stores a handle for the new object.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void SetLockObject(object value)
    {
        lockHandle = null;
        AllocLockHandle(value);
    }

    /// <summary>
    /// True when GetLockObject returns a non-null object; TryEnterLock and TryExitLock rely on it
    /// to avoid monitoring a missing lock.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasLock()
    {
        int obj;

        if (GetLockObject() == null)
        {
            obj = 0;
        }
        else
        {
            obj = 1;
        }

        return (byte) obj != 0;
    }

    /// <summary>
    /// Creates the lock object on first use and restarts the count, then increments. Trace: the
    /// first call creates the object and leaves the count at 1; a second call only raises it to 2.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void AddLockReference()
    {
        if (!HasLock())
        {
            SetLockObject(new object());
            lockRefCount = 0;
        }

        lockRefCount++;
    }

    /// <summary>
    /// Decrements and frees the lock handle at 0. Trace from 2: one call leaves 1 and keeps the
    /// lock; the next reaches 0 and frees it. Calls must match AddLockReference calls one for one.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void RemoveLockReference()
    {
        lockRefCount--;

        if (lockRefCount == 0)
        {
            FreeLockHandle();
        }
    }

    /// <summary>
    /// Blocks until this thread owns the monitor on the lock object; each EnterLock needs a
    /// matching ExitLock on the same thread.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void EnterLock()
    {
        Monitor.Enter(GetLockObject());
    }

    /// <summary>
    /// Monitor.Exit throws SynchronizationLockException if the calling thread does not hold the
    /// lock.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitLock()
    {
        Monitor.Exit(GetLockObject());
    }

    /// <summary>
    /// Enters only when a lock object exists and reports whether it did; with no lock it returns
    /// false without blocking.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        var success = false;

        if (HasLock())
        {
            EnterLock();
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Exits only when a lock exists. A true result means Monitor.Exit ran, which still needs this
    /// thread to have entered first.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        var success = false;

        if (HasLock())
        {
            ExitLock();
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Adds a reference, creating the lock if needed, and reports whether a lock object now exists;
    /// every successful call should be paired with ReleaseLock.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeLock()
    {
        AddLockReference();
        return HasLock();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void ReleaseLock()
    {
        RemoveLockReference();
    }

    /// <summary>
    /// Sets up the process exit list only if the lock could be initialized. The 256-byte block
    /// holds 32 entries of 8 bytes, matching __exit_list_size. Begin and end are the same encoded
    /// pointer, so the list starts empty. It returns 1 on success and 0 otherwise.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_m()
    {
        var init_result = 0;

        if (InitializeLock())
        {
            var ptr = Marshal.AllocHGlobal(256);
            __onexitbegin_m = (delegate*<void>*) EncodePointer(ptr.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32uL;
            init_result = 1;
        }

        return init_result;
    }

    /// <summary>
    /// Per-domain counterpart of _initatexit_m with the same 256-byte, 32-entry layout, except that
    /// it returns 1 whether or not the lock and list were set up.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe int _initatexit_app_domain()
    {
        if (InitializeLock())
        {
            var ptr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*) EncodePointer(ptr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32uL;
        }

        return 1;
    }

    /// <summary>
    /// Takes the module handle from the ThisModule type's module, so tokens are resolved against
    /// the module that defines that type.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the incoming value as a metadata method token, resolves it in this module, and
    /// returns the method's native entry point from GetFunctionPointer.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        return (delegate*<void*>) GetThisModuleHandle().ResolveMethodHandle((int) (IntPtr) methodToken).GetFunctionPointer().ToPointer();
    }
}
