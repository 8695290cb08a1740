/*
 * Bridges the native progress interface to IProgress: each call looks up the function pointer in
 * the caller's table, wraps it in a Cdecl delegate and passes the interface pointer first.
 */
using System.Runtime.InteropServices;

using DrariZo;

// An IProgress that reports to the native caller's IGoogleDriveProgress (none given: nothing reported, never canceled).
internal unsafe class IGoogleDriveProgressAdapter : IProgress
{
    private readonly IGoogleDriveProgress* _pProgress;

    internal IGoogleDriveProgressAdapter(IGoogleDriveProgress* pProgress)
    {
        _pProgress = pProgress;
    }

    public void SetProgress(double dPercent)
    {
        if (_pProgress != null)
        {
            Marshal.GetDelegateForFunctionPointer<IGoogleDriveProgressSetProgress>(_pProgress->lpVtbl->SetProgress)(_pProgress, dPercent);
        }
    }

    public bool GetCanceled()
    {
        // The native byte means canceled when nonzero.
        return _pProgress != null && Marshal.GetDelegateForFunctionPointer<IGoogleDriveProgressGetCanceled>(_pProgress->lpVtbl->GetCanceled)(_pProgress) != 0;
    }
}
