using System;
using System.Runtime.InteropServices;

// The native caller's progress interface: a pointer to its table of functions, each taking the interface first.
internal unsafe struct IGoogleDriveProgress
{
    /// <summary>
    /// Must stay the first and only field: native code passes a pointer to an object whose first
    /// member is its function table.
    /// </summary>
    internal IGoogleDriveProgressTable* lpVtbl;
}

/// <summary>
/// Field order must match the native table: SetProgress first, then GetCanceled.
/// </summary>
internal struct IGoogleDriveProgressTable
{
    internal IntPtr SetProgress;

    internal IntPtr GetCanceled;
}

/// <summary>
/// The calling convention must match the native functions, or the stack is unbalanced after each
/// call.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate void IGoogleDriveProgressSetProgress(IGoogleDriveProgress* pThis, double dPercent);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal unsafe delegate byte IGoogleDriveProgressGetCanceled(IGoogleDriveProgress* pThis);
