/*
 * Declares the share operations a host can call: managing and listing cloud places, picking a
 * share location, uploading a file to a destination, checking a target path, and cancelling. Most
 * calls come in pairs, one taking a WPF window and one a native handle, so hosts without WPF
 * windows can still own the dialogs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SharedLibrary.Product.Services.Clients;

namespace SharedLibrary.Product.UI.Interfaces
{
    /// <summary>
    /// Shares productions to cloud places.
    /// </summary>
    public interface IShareController
    {
        void ManageCloudPlaces(Window parentWindow);
        void ManageCloudPlaces(IntPtr parentHandle);
        List<ICloudPlace> GetCloudPlaces();
        bool SelectShareLocation(Window parentWindow, IShareProductCallback shareProductCallback);
        bool SelectShareLocation(IntPtr parentHandle, IShareProductCallback shareProductCallback);
        bool SelectShareLocation(Window parentWindow, IShareProductCallback shareProductCallback, string destinationId, string fileToShare = null);
        bool SelectShareLocation(IntPtr parentHandle, IShareProductCallback shareProductCallback, string destinationId, string fileToShare = null);
        bool ShareFileToLocation(Window parentWindow, IShareProductCallback productCallback, string destinationId, string fileToShare);
        bool ShareFileToLocation(IntPtr parentHandle, IShareProductCallback productCallback, string destinationId, string fileToShare);
        /// <summary>
        /// Takes no owner window or handle, only a file and an upload location already chosen, such
        /// as an UploadLocation.
        /// </summary>
        void ShareFileToLocation(string fileToShare, IUploadLocation uploadLocation, IShareProductCallback shareProductCallback);
        bool CheckTargetPath(string fileToShare, IUploadLocation uploadLocation);
        bool CancelShare();
    }
}
