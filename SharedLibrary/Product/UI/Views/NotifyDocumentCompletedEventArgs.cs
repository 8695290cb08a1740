using System;

namespace SharedLibrary.Product.UI.Views {
    /// <summary>
    /// A web page finished loading at this address.
    /// </summary>
    public class NotifyDocumentCompletedEventArgs : EventArgs {
        public NotifyDocumentCompletedEventArgs(Uri uri) {
            this.Uri = uri;
        }

        /// <summary>
        /// Set only by the constructor. A null Uri is not rejected.
        /// </summary>
        public Uri Uri { get; private set; }
    }
}
