using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Implementation;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.Views;
using System;
using System.IO;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels {
  /// <summary>
  /// The other forms of a destination in a list: a bare list entry, and a share place whose destination is set after it is made.
  /// </summary>
  public partial class CloudDestinationVm {
    private readonly IUiConfiguration _uiConfiguration;
    private PublishTreeRootVm _publishTreeRoot;
    private bool _isExpanded;

    /// <summary>
    /// List-entry form: it shows the destination's name as both text and account name and holds no
    /// library client.
    /// </summary>
    public CloudDestinationVm(Destination destination) {
      this._destination = destination;
      this.Text = destination.Name;
      this.AccountName = destination.Name;
    }

    /// <summary>
    /// Share form with no destination yet. PublishTreeRoot stays null, and CommandText throws,
    /// until Destination is set.
    /// </summary>
    public CloudDestinationVm(ILibraryClient servicesProvider, IUiConfiguration uiConfiguration) {
      this._servicesProvider = servicesProvider;
      this._uiConfiguration = uiConfiguration;
    }

    /// <summary>
    /// The destination's publishes, grouped as the library holds them.
    /// </summary>
    public PublishTreeRootVm PublishTreeRoot {
      // Built once on first read. The Destination setter clears it so the next read builds it for
      // the new destination.
      get {
        if(this._publishTreeRoot == null && this._destination != null)
          this._publishTreeRoot = new PublishTreeRootVm(this._servicesProvider, this._destination, this._uiConfiguration);
        return this._publishTreeRoot;
      }
    }

    public bool IsExpanded {
      get {
        return this._isExpanded;
      }
      // Passed down to the tree root, which this read builds if a destination exists.
      set {
        this._isExpanded = value;
        if(this.PublishTreeRoot != null)
          this.PublishTreeRoot.IsExpanded = value;
        NotifyPropertyChanged("IsExpanded");
      }
    }

    /// <summary>
    /// The name the shared file gets at the destination (none: the source file's name).
    /// </summary>
    string _destinationFileName;
    public string DestinationFileName {
      get {
        return this._destinationFileName;
      }
      set {
        this._destinationFileName = value;
        NotifyPropertyChanged("DestinationFileName");
      }
    }

    /// <summary>
    /// Falls back to "Share" without a configuration, e.g. "Share Team Drive".
    /// </summary>
    public string CommandText {
      get {
        return (this._uiConfiguration != null ? this._uiConfiguration.ShareButtonText : "Share") + " " + this.Destination.Name;
      }
    }

    /// <summary>
    /// The publish the file makes at this destination, named as the user chose with the source's extension.
    /// </summary>
    public Publish ToPublish(string fileToShare) {
      // An empty chosen name counts as none.
      string fileName = string.IsNullOrEmpty(this.DestinationFileName) ? Path.GetFileName(fileToShare) : this.DestinationFileName;
      return new Publish {
        DestinationId = this.Destination.Id,
        FileName = FileNameChecker.EnsureDestinationFileExtensionMatchesSource(fileName, fileToShare)
      };
    }

    /// <summary>
    /// The sign-in page the destination shows when the library refuses its credentials (none: they cannot be renewed here).
    /// </summary>
    public UpdateAuthCredentialsDestinationControlVm UpdateAuthCredentialsDestinationControlVm {
      get {
        return this._updateAuthCredentialsDestinationControlVm;
      }
    }

    /// <summary>
    /// sender must be the sign-in control's view model. Its SourceUri is the redirect address
    /// passed on for the token exchange.
    /// </summary>
    internal void OnCredentialsUpdated(object sender, EventArgs args) {
      this.OnDocumentCompleted(sender, new NotifyDocumentCompletedEventArgs(((UpdateAuthCredentialsDestinationControlVm)sender).SourceUri));
    }
  }
}
