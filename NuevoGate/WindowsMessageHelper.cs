/*
 * Holds a pointer to a native container window and follows the dispose pattern, whose managed
 * release step has no body, so disposing frees nothing.
 */
using System;
using System.Runtime.InteropServices;

public class WindowsMessageHelper : IDisposable
{
    private unsafe CWnd* _HostWnd;

    public unsafe WindowsMessageHelper(CWnd* containerWnd)
    {
        _HostWnd = containerWnd;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            ReleaseManaged();
        }
    }

    private void ReleaseManaged()
    {
    }

    // Implement IDisposable.
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
