/*
 * Holds the address of the page where a new destination is created and watches the addresses
 * assigned to TargetUri. It raises OnNewDestinationAdded whenever such an address parses as an
 * embedded file destination.
 */
namespace SharedLibrary.Product.UI.ViewModels
{
    using System;

    using ObsaDex.CloudServices.Api.Apis.Library.Model;

    public class NewDestinationControlVm : DestinationControlVm
    {
        public event EventHandler OnNewDestinationAdded;

        private Uri _sourceUri;
        private Uri _targetUri;

        public NewDestinationControlVm(string apiBaseUrl, string signInToken = null)
            : base(apiBaseUrl, signInToken)
        {
            // Resolves DestinationListUriComponent against the API base and, when a token is
            // given, appends it as an escaped signin_token query value.
            this._sourceUri = new Uri(new Uri(apiBaseUrl), DestinationListUriComponent + (signInToken == null ? string.Empty : "?signin_token=" + Uri.EscapeDataString(signInToken)));
        }

        /// <summary>
        /// Passes only the scheme, host and port on to the other constructor, then replaces the
        /// address built there with the full URI given.
        /// </summary>
        public NewDestinationControlVm(Uri sourceUri)
            : this(sourceUri.GetLeftPart(UriPartial.Authority))
        {
            this._sourceUri = sourceUri;
        }

        public Uri SourceUri
        {
            get
            {
                return this._sourceUri;
            }

            set
            {
                this._sourceUri = value;
            }
        }

        public Uri TargetUri
        {
            get
            {
                return this._targetUri;
            }

            set
            {
                this._targetUri = value;
                // Each assignment checks again, so the event fires once for every qualifying
                // address that is set.
                this.CheckIfNewDestinationAdded();
            }
        }

        private void CheckIfNewDestinationAdded()
        {
            if (this.TargetUri != null && EmbeddedFileDestination.FromUrl(this.TargetUri.AbsoluteUri) != null)
            {
                this.OnNewDestinationAdded?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
