/*
 * Runtime support for a module mixing managed and native code: load-state flags, native memory and
 * string helpers, a GCHandle-held lock, and at-exit lists. InitializeLanguageSupportCore loads in
 * stages, storing each stage's error message before it starts; native startup and per-process
 * setup run once per process, guarded by __scrt_current_native_startup_state and
 * perProcessInitialized. UninitializeDefaultDomainIfNeeded acts only when those flags show a step
 * ran. RunExitList walks an encoded-pointer list backward, then frees it.
 */
using System;
using System.Runtime.InteropServices;
using CSMediaLib;

internal enum __scrt_native_startup_state
{
    __scrt_native_startup_uninitialized,
    __scrt_native_startup_initializing,
    __scrt_native_startup_initialized
}

internal static partial class Module1
{
    // DLL_PROCESS_DETACH = 0, DLL_PROCESS_ATTACH = 1; uint.MaxValue while no DllMain runs
    internal static uint __scrt_native_dllmain_reason = uint.MaxValue;

    internal static __scrt_native_startup_state __scrt_current_native_startup_state;

    // per-process initialization has run (this process)
    internal static bool perProcessInitialized;

    // DefaultDomain::InitializedPerProcess
    internal static bool defaultDomainInitializedPerProcess;

    // AllDomains::Count
    internal static int allDomainsCount;

    // DefaultDomain::InitializedNative
    internal static bool defaultDomainInitializedNative;

    // DefaultDomain::InitializedNativeFromCCTOR
    internal static bool defaultDomainInitializedNativeFromCctor;

    // the process-wide at-exit list: begin, end (both encoded) and capacity
    internal static unsafe delegate*<void>* __onexitbegin_m;

    internal static unsafe delegate*<void>* __onexitend_m;

    internal static ulong __exit_list_size;

    // CSMediaLib::RationalTime::operator=
    internal static unsafe RationalTime* AssignRationalTime(RationalTime* s, RationalTime* t)
    {
        *s = *t;
        return s;
    }

    // std::_Allocate of _Count elements of _Size bytes
    internal static unsafe void* Allocate(ulong _Count, ulong _Size, bool _Try_aligned_allocation)
    {
        // Zero elements return null without allocating.
        if (_Count == 0uL)
        {
            return null;
        }

        // Checked before multiplying: with _Size 8, any _Count above ulong.MaxValue / 8 throws
        // rather than wrapping around to a small size.
        if (_Count > ulong.MaxValue / _Size)
        {
            ThrowBadAlloc();
        }

        return @new(_Count * _Size);
    }

    // std::_Deallocate of what Allocate allocated
    internal static unsafe void Deallocate(void* _Ptr, ulong _Count, ulong _Size)
    {
        // delete gets the same byte count Allocate computed, so callers must pass the _Count and
        // _Size they allocated with.
        delete(_Ptr, _Count * _Size);
    }

    // delete[] of a marshal_context buffer
    internal static unsafe void DeleteBuffer(void* _Ptr)
    {
        if (_Ptr != null)
        {
            DeleteArray(_Ptr);
        }
    }

    // the characters of a std::basic_string: in place while they fit its 16-byte buffer, else behind a pointer
    internal static unsafe void* StringData(void* s, ulong bufferCapacity)
    {
        // Capacity sits at byte 24 and length at byte 16. Once capacity reaches bufferCapacity,
        // the first 8 bytes point to the characters: with 16 for char, capacity 15 stays inline
        // and 31 does not.
        var reserved = *((ulong*) ((byte*) s + 24));

        if (reserved >= bufferCapacity)
        {
            return *((void**) s);
        }

        return s;
    }

    internal static unsafe ulong StringLength(void* s)
    {
        return *((ulong*) ((byte*) s + 16));
    }

    // marshal_as<String^>(const std::string&), the bytes being UTF-8
    internal static unsafe string MarshalStdString(std.@string* s)
    {
        // Sized by the stored length, not by a terminator, so embedded zero bytes are kept.
        var bytes = new byte[StringLength(s)];

        if (bytes.Length != 0)
        {
            Marshal.Copy(new IntPtr(StringData(s, 16uL)), bytes, 0, bytes.Length);
        }

        return FromUtf8Bytes(bytes);
    }

    // marshal_as<String^>(const std::wstring&)
    internal static unsafe string MarshalStdWString(std.wstring* s)
    {
        // A wchar_t takes 2 bytes, so the 16-byte buffer fits 8 of them, hence 8 here against 16
        // for std::string.
        return MarshalWideString((char*) StringData(s, 8uL), StringLength(s));
    }

    // WebUtil::Native::Authorization::~Authorization (vtable, then its AuthorizationImpl*): deletes the impl
    internal static unsafe void DestroyAuthorization(WebUtil.Native.Authorization* s)
    {
        // The impl pointer follows the vtable pointer, at byte 8; a null impl is left alone.
        var impl = *((WebUtil.Native.AuthorizationImpl**) ((byte*) s + 8));

        if (impl != null)
        {
            DeleteAuthorizationImpl(impl, 1u);
        }
    }

    // WebUtil::Native::AuthorizationImpl::~AuthorizationImpl: the auto_gcroot deletes its Authorization
    internal static unsafe void DestroyAuthorizationImpl(WebUtil.Native.AuthorizationImpl* s)
    {
        // Both calls view the start of the impl: first as the auto_gcroot, reset to null so its
        // Authorization is let go, then as the gcroot whose handle is freed.
        ResetAuthorization((auto_gcroot_Authorization*) s, null);
        FreeAuthorizationHandle((gcroot_Authorization*) s);
    }

    // DefaultDomain::HasPerProcess: the module's per-process initializer table (__xc_mp) is empty
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasPerProcess()
    {
        return false;
    }

    // DefaultDomain::HasNative: the module's native initializer tables (__xi, __xc) are empty
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasNative()
    {
        return false;
    }

    // DefaultDomain::Initialize: the callback run in the default domain (a managed-only module is loaded in it)
    internal static unsafe void InitializeDefaultDomain()
    {
        KeepAliveCookie(null);
    }

    // DefaultDomain::Uninitialize: undoes the per-process and native initialization that ran
    internal static unsafe void UninitializeDefaultDomainIfNeeded()
    {
        // Does anything only when a flag shows that step ran in this process.
        if (defaultDomainInitializedPerProcess || defaultDomainInitializedNative || defaultDomainInitializedNativeFromCctor)
        {
            UninitializeDefaultDomain(null);
        }
    }

    // LanguageSupport::_Initialize: vtables, default domain, native, per process, per appdomain, then the unload handler
    internal static unsafe void InitializeLanguageSupportCore(CrtImplementationDetails.LanguageSupport* s)
    {
        isDefaultDomain = AppDomain.CurrentDomain.IsDefaultAppDomain();

        // Each stage stores its message before running, so the message held when a stage throws
        // names that stage.
        SetErrorMessage((gcroot_String*) s, "The C++ module failed to load during vtable initialization.\n");
        vtablesProgress = CrtImplementationDetails.Progress.Started;
        // The vtable stage has no work, so it goes straight from Started to Finished.
        vtablesProgress = CrtImplementationDetails.Progress.Finished;

        if (NeedsNativeInitialization())
        {
            InitializeDefaultAppDomain(s);
        }

        SetErrorMessage((gcroot_String*) s, "The C++ module failed to load during native initialization.\n");
        // A startup still initializing here means one is already under way, so the load stops with
        // the native-stage message.
        if (__scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_native_startup_initializing)
        {
            throw new InvalidOperationException("The C++ module failed to load during native initialization.\n");
        }

        nativeProgress = CrtImplementationDetails.Progress.Started;
        // Runs once per process: only the uninitialized state advances, and both native flags are
        // set so UninitializeDefaultDomainIfNeeded will act.
        if (__scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_native_startup_uninitialized)
        {
            __scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_initializing;
            __scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_initialized;
            defaultDomainInitializedNative = true;
            defaultDomainInitializedNativeFromCctor = true;
        }

        nativeProgress = CrtImplementationDetails.Progress.Finished;

        SetErrorMessage((gcroot_String*) s, "The C++ module failed to load during process initialization.\n");
        perProcessProgress = CrtImplementationDetails.Progress.Started;
        // _initatexit_m runs on the first load only; later loads see perProcessInitialized and
        // skip it, unlike the per-appdomain setup below.
        if (!perProcessInitialized)
        {
            _initatexit_m();
            perProcessInitialized = true;
            defaultDomainInitializedPerProcess = true;
        }

        perProcessProgress = CrtImplementationDetails.Progress.Finished;

        SetErrorMessage((gcroot_String*) s, "The C++ module failed to load during appdomain initialization.\n");
        perAppDomainProgress = CrtImplementationDetails.Progress.Started;
        _initatexit_app_domain();
        perAppDomainProgress = CrtImplementationDetails.Progress.Finished;

        // Set only once every stage passed; the uninitializer is registered last.
        domainInitialized = 1;
        InitializeUninitializer(s);
    }

    // the lock object behind lockHandle
    internal static unsafe void AllocLockHandle(object value)
    {
        // GCHandle.Alloc makes a normal handle, which keeps the lock object alive until
        // FreeLockHandle frees it.
        lockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
    }

    internal static object GetLockObject()
    {
        var handle = GetLockHandle();
        return handle == null ? null : ((GCHandle) handle).Target;
    }

    internal static unsafe void FreeLockHandle()
    {
        var handle = GetLockHandle();

        if (handle != null)
        {
            ((GCHandle) handle).Free();
            // Cleared after Free, so a second call finds null and does nothing.
            lockHandle = null;
        }
    }

    // runs an at-exit list last-registered first, then frees it; entries are encoded pointers
    internal static unsafe void RunExitList(ref delegate*<void>* begin, ref delegate*<void>* end, ref ulong size)
    {
        // Zero means there is no list, so nothing runs and ReleaseLock is not reached.
        if (size != 0uL)
        {
            var first = (delegate*<void>*) DecodePointer(begin);
            var last = (delegate*<void>*) DecodePointer(end);

            // A decoded begin of -1 or null, or a null end, skips the calls and the free, but the
            // fields are still cleared.
            if (first != (delegate*<void>*) (-1L) && first != null && last != null)
            {
                var encodedNull = EncodePointer(null);

                // end points one past the last entry; walking back to first runs the functions in
                // reverse order of registration.
                while (--last >= first)
                {
                    // Each entry is overwritten with an encoded null before its call, so any later
                    // walk sees the slot as empty.
                    if (*last != null && *last != encodedNull)
                    {
                        var function = (delegate*<void>) DecodePointer(*last);
                        *last = (delegate*<void>) encodedNull;
                        function();
                    }
                }

                Marshal.FreeHGlobal(new IntPtr(first));
            }

            begin = null;
            end = null;
            size = 0uL;
            ReleaseLock();
        }
    }

    internal static unsafe void _exit_callback()
    {
        RunExitList(ref __onexitbegin_m, ref __onexitend_m, ref __exit_list_size);
    }

    internal static unsafe void _app_exit_callback()
    {
        RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain, ref __exit_list_size_app_domain);
    }

    // the vector destructor iterator: destroys the elements last first, and the rest still when one throws
    internal static unsafe void __ehvec_dtor(void* ptr, ulong size, ulong count, delegate*<void*, void> destructor)
    {
        // Starts one past the last element: for 3 elements of 16 bytes, element begins at ptr + 48
        // and the first destructor call gets ptr + 32.
        var element = (byte*) ptr + size * count;

        try
        {
            while (count > 0uL)
            {
                // count drops before each call, so it holds exactly the elements left if that call
                // throws.
                count--;
                element -= size;
                destructor(element);
            }
        }
        finally
        {
            // Does work only when a destructor threw: the rest are still destroyed, their
            // exceptions swallowed, and the first exception then propagates.
            while (count > 0uL)
            {
                count--;
                element -= size;
                try
                {
                    destructor(element);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
