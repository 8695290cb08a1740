/*
 * Tracks a re-authentication browser flow. TargetUri holds the address sign-in should return to,
 * and SourceUri the page the browser has reached. When SourceUri changes to a value equal to
 * TargetUri, OnCredentialsUpdated is raised. UpdateAuthText tells the user whether they must sign
 * in again or are being redirected.
 */
using System;

namespace SharedLibrary.Product.UI.ViewModels
{
    public partial class UpdateAuthCredentialsDestinationControlVm : DestinationControlVm
    {
        public UpdateAuthCredentialsDestinationControlVm(Uri redirectUri, string accountName, string signInToken = null)
        {
            TargetUri = redirectUri;

            // A sign-in token only changes the message; accountName "Work" with a token gives
            // "Redirecting you to your Work account...".
            UpdateAuthText = signInToken == null ? $"You need to log back in to your {accountName} account." : $"Redirecting you to your {accountName} account...";
        }

        public Uri SourceUri
        {
            get
            {
                return _sourceUri;
            }
            set
            {
                // An equal address is ignored, so the notification and completion check run only
                // when the reached page actually changes.
                if (Equals(value, _sourceUri))
                {
                    return;
                }
                _sourceUri = value;
                OnPropertyChanged("SourceUri");
                CheckIfAuthCredentialsUpdated();
            }
        }

        public Uri TargetUri
        {
            get
            {
                return _targetUri;
            }
            set
            {
                if (Equals(value, _targetUri))
                {
                    return;
                }

                _targetUri = value;
                OnPropertyChanged("TargetUri");
            }
        }

        public string UpdateAuthText
        {
            get
            {
                return _updateAuthText;
            }
            set
            {
                _updateAuthText = value;
                OnPropertyChanged("UpdateAuthText");
            }
        }

        public event EventHandler OnCredentialsUpdated;

        private void CheckIfAuthCredentialsUpdated()
        {
            // Completion is only judged once both addresses are known.
            if (SourceUri == null || TargetUri == null)
            {
                return;
            }

            // Any page other than the target, such as the sign-in form itself, means sign-in is
            // still in progress.
            if (!Equals(SourceUri, TargetUri))
            {
                return;
            }

            OnCredentialsUpdated?.Invoke(this, EventArgs.Empty);
        }

        private Uri _sourceUri;
        private Uri _targetUri;
        private string _updateAuthText;
    }
}
