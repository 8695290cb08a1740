using System;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.Resources;

namespace SharedLibrary.Product.UI
{
    /// <summary>
    /// This object does not detract from the library it only ensures dependencies are updated
    /// </summary>
    public class InteropNuGetPackageResolver
    {
        private Type _reference;

        /// <summary>
        /// Accepts any Type, including null, and stores it unchanged; nothing here checks the
        /// value.
        /// </summary>
        public Type Reference
        {
            get { return _reference; }
            set { _reference = value; }
        }
    }
}
