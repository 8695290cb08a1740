/*
 * Declares how a host starts or cancels an import, owned by a WPF window or a native handle, with
 * callbacks for progress and destinations; unlike the export and share cancels, CancelImport
 * returns nothing.
 */
using System;
using System.Windows;

namespace SharedLibrary.Product.UI.Interfaces
{
    /// <summary>
    /// Imports productions from cloud destinations.
    /// </summary>
    public interface IImportController
    {
        bool ImportFile(Window parentWindow, IImportProductCallback importProductCallback, IProductDestinationCallback productDestinationCallback);
        bool ImportFile(IntPtr parentHandle, IImportProductCallback importProductCallback, IProductDestinationCallback productDestinationCallback);
        void CancelImport();
    }
}
