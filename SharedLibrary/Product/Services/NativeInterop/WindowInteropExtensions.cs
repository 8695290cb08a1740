using System;
using System.Windows;
using System.Windows.Interop;

namespace SharedLibrary.Product.Services.NativeInterop
{
    /// <summary>
    /// Shows WPF windows over a host window known only by its handle.
    /// </summary>
    public static class WindowInteropExtensions
    {
        /// <summary>
        /// Puts the window up modally, owned by the window of the given handle.
        /// </summary>
        public static bool? ShowDialogOnParentHandle(this Window window, IntPtr parentHandle)
        {
            // The helper is not kept; setting Owner stores the owner on the window itself, and it
            // must happen before ShowDialog.
            new WindowInteropHelper(window) { Owner = parentHandle };
            return window.ShowDialog();
        }
    }
}
