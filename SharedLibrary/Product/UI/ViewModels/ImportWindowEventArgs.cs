/*
 * Carries, when the import window closes, whether OK or Cancel was pressed and the destination
 * picked, which is null when the caller passes none.
 */
namespace SharedLibrary.Product.UI.ViewModels
{
    using System;

    using ObsaDex.CloudServices.Api.Apis.Library.Model;

    /// <summary>
    /// Which button closed the import window, and the destination picked.
    /// </summary>
    public class ImportWindowEventArgs : EventArgs
    {
        public enum ButtonType
        {
            Ok,
            Cancel
        }

        public ImportWindowEventArgs(ButtonType button, Destination destination = null)
        {
            this.Button = button;
            this.Destination = destination;
        }

        /// <summary>
        /// Both properties are set only in the constructor.
        /// </summary>
        public ButtonType Button { get; private set; }

        public Destination Destination { get; private set; }
    }
}
