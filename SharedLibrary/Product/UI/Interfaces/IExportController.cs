/*
 * Declares how a host starts or cancels an export, owned either by a WPF window or by a native
 * window handle, with one callback for export progress and one for destination management.
 */
using System;
using System.Windows;

namespace SharedLibrary.Product.UI.Interfaces
{
    /// <summary>
    /// Exports productions to cloud destinations.
    /// </summary>
    public interface IExportController
    {
        bool ExportFile(Window parentWindow, string fileToExport, IExportProductCallback exportProductCallback, IProductDestinationCallback productDestinationCallback);
        /// <summary>
        /// Handle form for hosts without a WPF window; otherwise it matches the window overload
        /// above.
        /// </summary>
        bool ExportFile(IntPtr parentHandle, string fileToExport, IExportProductCallback exportProductCallback, IProductDestinationCallback productDestinationCallback);
        bool CancelExport();
    }
}
