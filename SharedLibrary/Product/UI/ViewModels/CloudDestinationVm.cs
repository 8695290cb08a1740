/*
 * Represents one cloud destination in a destination list. It owns a CloudDestinationControlVm for
 * browsing that destination's files or folders, exposes that control's selection as its own
 * properties, and acts as the control's handler for credential failures. When a renewal callback
 * is supplied, it builds an UpdateAuthCredentialsDestinationControlVm wired to a one-entry
 * destination picker, and a credential failure rebuilds that control and shows its browser. A
 * completed browser navigation exchanges the redirect URI for new tokens, stores them on the
 * Destination, reports back through the callback and rebuilds the control again.
 */
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.ConfigData.Azure;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.ValueConverters;
using SharedLibrary.Product.UI.Views;
using System;
using System.Windows;
using System.Windows.Input;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels {
  /// <summary>
  /// ViewModel for a cloud destination  (one of our cloud offerings, not including 'My Computer') shown in a list of destinations in the UI.
  /// </summary>
  public partial class CloudDestinationVm : ViewModelBase, IAuthCredentialExceptionHandler {
    private readonly ILibraryClient _servicesProvider;
    private readonly CloudDestinationControlVm _cloudDestinationControlVm;
    private readonly ICommand _cmndToCallAfterAuthFail;
    public CloudDestinationVm(ILibraryClient servicesProvider, Destination destination, IUiConfiguration uiConfiguration, ICommand cmndToCallAfterAuthFail, AuthCredentialsUpdated authCredentialsUpdated = null, bool isImporting = true) {
      this._servicesProvider = servicesProvider;
      this._destination = destination;
      this._cloudDestinationControlVm = new CloudDestinationControlVm(isImporting, uiConfiguration, this);
      this.SetAuthCredentialsDestinationControlVm(authCredentialsUpdated); // Must be called before setting those properties below because there are PropertyChanged event handlers that depend on _authCredentialsUpdated and _updateAuthCredentialsDestinationControlVm
      this._cmndToCallAfterAuthFail = cmndToCallAfterAuthFail;
      // AccountName is derived from the destination's access token through the library client, so
      // _destination must already be assigned.
      this.AccountName = servicesProvider.AccountNameFromAccessToken(this._destination.AccessToken);
      // Only import mode fetches the remote tree here; in export mode the control's
      // OpenPublishTreeItems stays null.
      if(isImporting)
        this._cloudDestinationControlVm.LoadRootPublishSummaries(servicesProvider, this._destination);

      // Relays control notifications under this object's names. CurrentFileSelection becomes the
      // file pair, and any other property name, including PublishTreeRowSpan or
      // FileNameControlText, is relayed as the folder pair.
      this._cloudDestinationControlVm.PropertyChanged += (_, eventArgs) => {
        if(eventArgs.PropertyName == "CurrentFileSelection") {
          NotifyPropertyChanged("IsFileSelected");
          NotifyPropertyChanged("CurrentFileSelection");
        } else {
          NotifyPropertyChanged("IsFolderSelected");
          NotifyPropertyChanged("CurrentFolderSelection");
        }
      };
    }
    Destination _destination;
    public Destination Destination {
      get {
        return this._destination;
      }
      // Also clears _publishTreeRoot. No notification is raised, and the control's tree is not
      // reloaded.
      set {
        this._destination = value;
        this._publishTreeRoot = null;
      }
    }

    public DestinationControlVm DestinationControlVm {
      get {
        return this._cloudDestinationControlVm;
      }
    }

    /// <summary>
    /// True only when a file is selected and no folder is, which also covers the moment inside a
    /// selection switch when both are briefly set.
    /// </summary>
    public bool IsFileSelected {
      get {
        return this._cloudDestinationControlVm.CurrentFileSelection != null && this._cloudDestinationControlVm.CurrentFolderSelection == null;
      }
    }

    public FilePublishVm CurrentFileSelection {
      get {
        return this._cloudDestinationControlVm.CurrentFileSelection;
      }
    }

    public bool IsFolderSelected {
      get {
        return this._cloudDestinationControlVm.CurrentFolderSelection != null && this._cloudDestinationControlVm.CurrentFileSelection == null;
      }
    }

    public FolderPublishVm CurrentFolderSelection {
      get {
        return this._cloudDestinationControlVm.CurrentFolderSelection;
      }
    }

    /// <summary>
    /// Uses the folder's name when a folder alone is selected and otherwise reads the file
    /// selection, so one of the two must be set before this is read.
    /// </summary>
    public string ExportFileName {
      get {
        if(this.IsFolderSelected)
          return this._cloudDestinationControlVm.CurrentFolderSelection.FileName;
        else
          return this._cloudDestinationControlVm.CurrentFileSelection.FileName;
      }
    }

    string _logoLocation;
    public string LogoLocation {
      get {
        return this._logoLocation;
      }
      set {
        this._logoLocation = value;
        NotifyPropertyChanged("LogoLocation");
      }
    }

    string _text;
    public string Text {
      get {
        return this._text;
      }
      set {
        this._text = value;
        NotifyPropertyChanged("Text");
      }
    }

    string _accountName;
    public string AccountName {
      get {
        return this._accountName;
      }
      set {
        this._accountName = value;
        NotifyPropertyChanged("AccountName");
      }
    }

    private bool _isSelected;
    public virtual bool IsSelected {
      get {
        return this._isSelected;
      }
      set {
        this._isSelected = value;
        NotifyPropertyChanged("IsSelected");
      }
    }
    /// <summary>
    /// Non-null only for destinations whose credentials can be renewed from this object. It gates
    /// HandleAuthCredentialException_Impl and is reused by
    /// ResetAuthCredentialsDestinationControlVm.
    /// </summary>
    AuthCredentialsUpdated _authCredentialsUpdated;
    UpdateAuthCredentialsDestinationControlVm _updateAuthCredentialsDestinationControlVm;

    /// <summary>
    /// A null callback drops any existing update control and returns without raising a
    /// notification. Otherwise a new update control replaces the old one, and its browser progress
    /// flag is forwarded as the control's IsEnabled. Its validation control is then given a fresh
    /// picker list holding exactly one picker for this destination, which is selected before
    /// validation runs.
    /// </summary>
    public void SetAuthCredentialsDestinationControlVm(AuthCredentialsUpdated authCredentialsUpdated) {
      this._authCredentialsUpdated = authCredentialsUpdated;
      if(authCredentialsUpdated == null) {
        this._updateAuthCredentialsDestinationControlVm = null;
        return;
      }

      this._updateAuthCredentialsDestinationControlVm = new UpdateAuthCredentialsDestinationControlVm(this);
      this.NotifyPropertyChanged("UpdateAuthCredentialsDestinationControlVm");
      this._updateAuthCredentialsDestinationControlVm.PropertyChanged += (_, eventArgs) => {
        if(eventArgs.PropertyName == "IsWebBrowserProgressShowing")
          this._cloudDestinationControlVm.NotifyPropertyChanged("IsEnabled");
      };

      System.Collections.ObjectModel.ObservableCollection<Destination> destinations = new System.Collections.ObjectModel.ObservableCollection<Destination>();
      destinations.Add(this.Destination);
      PublishDestinationPickerVm publishDestinationPickerVm = new PublishDestinationPickerVm(destinations, new DestinationFolderVm(), false);
      // Selecting a destination in the picker makes the view re-read ValidationControlVm and
      // IsSelected.
      publishDestinationPickerVm.PropertyChanged += (_, eventArgs) => {
        if(eventArgs.PropertyName == "SelectedDestination") {
          this.NotifyPropertyChanged("ValidationControlVm");
          this.NotifyPropertyChanged("IsSelected");
        }
      };

      // Assigning a new collection discards pickers from an earlier call instead of appending to
      // them.
      this._updateAuthCredentialsDestinationControlVm.ValidationControlVm.PublishDestinations = new System.Collections.ObjectModel.ObservableCollection<PublishDestinationPickerVm>();
      this._updateAuthCredentialsDestinationControlVm.ValidationControlVm.PublishDestinations.Add(publishDestinationPickerVm);
      this._updateAuthCredentialsDestinationControlVm.ValidationControlVm.PublishDestinationPickerVm.SelectedDestination = destinations[0];
      this._updateAuthCredentialsDestinationControlVm.ValidationControlVm.Validate(); // We need to set our state here to start the strategy chain, or things like "IsEnabled" calls might trigger not primed yet.
    }

    /// <summary>
    /// Rebuilds the update control with the stored callback, so each call yields a fresh instance
    /// with new handlers. Handlers attached to the old instance stay on it.
    /// </summary>
    public void ResetAuthCredentialsDestinationControlVm() {
      this.SetAuthCredentialsDestinationControlVm(this._authCredentialsUpdated);
    }

    /// <summary>
    /// Exchanges the full redirect URI for a new access token, with the refresh token coming back
    /// through the out parameter. Both are written to the destination before the callback runs, so
    /// the callback sees the renewed values; the control is rebuilt last.
    /// </summary>
    void HandleUpdateAuthCredentials(Uri redirectUri) {
      AccessCredentialsFull_v1_5 accessCredentials;
      this._destination.AccessToken = this._servicesProvider.GetUserAccessToken(redirectUri.AbsoluteUri, out accessCredentials);
      this._destination.RefreshToken = accessCredentials.RefreshToken;
      if(this._authCredentialsUpdated != null)
        this._authCredentialsUpdated(this); // Let LibraryClient take care of updating system level destinations. Same mechanism as Main Screen.

      this.ResetAuthCredentialsDestinationControlVm();
    }

    /// <summary>
    /// Selects this destination, rebuilds the update control, makes the access-denied text and web
    /// browser visible, and runs the retry validation command. The visibilities are set after the
    /// reset because the reset replaces the instance they are set on.
    /// </summary>
    bool HandleAuthCredentialException_Impl(UpdateAuthCredentialsException ex, ICommand commandToCall) {
      if(this._authCredentialsUpdated == null) // no update control: its credentials cannot be renewed here
        return false;
      this.IsSelected = true;
      this.ResetAuthCredentialsDestinationControlVm();
      this._updateAuthCredentialsDestinationControlVm.AccessDeniedTextBlockVisibility = Visibility.Visible;
      this._updateAuthCredentialsDestinationControlVm.IsWebBrowserVisibile = Visibility.Visible;
      this._updateAuthCredentialsDestinationControlVm.ValidationControlVm.RetryValidationCommand.Execute(null);
      return true;
    }

    public bool HandleAuthCredentialException(UpdateAuthCredentialsException ex) {
      return HandleAuthCredentialException_Impl(ex, this._cmndToCallAfterAuthFail);
    }

    /// <summary>
    /// args must be a NotifyDocumentCompletedEventArgs; its Uri is passed on as the redirect URI.
    /// </summary>
    void OnDocumentCompleted(object sender, EventArgs args) {
      this.HandleUpdateAuthCredentials((args as NotifyDocumentCompletedEventArgs).Uri);
    }
  }
}
