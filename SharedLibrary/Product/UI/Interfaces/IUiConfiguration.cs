/*
 * Gathers what the shared dialogs need from the host: product identity, the API base address with
 * its OAuth token provider, feature switches, delegates that judge publish summaries and
 * publishes, a brush, and display texts.
 */
using System;
using System.Windows.Media;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.OAuth;

namespace SharedLibrary.Product.UI.Interfaces
{
    /// <summary>
    /// The host's settings and texts for the shared-library dialogs (handed in by the host).
    /// </summary>
    public interface IUiConfiguration
    {
        string ProductName { get; }
        string ApiBaseUrl { get; }
        IOauth2AccessTokenProvider AccessTokenProvider { get; }

        bool AllowSelectDestinationToUploadTo { get; }
        bool AllowSharingEnabled { get; }
        bool ShareByDefault { get; }
        /// <summary>
        /// IncludeOption is a class with a settable IncludeThis, so although this property has only
        /// a getter, the flag on the returned object can still be changed.
        /// </summary>
        IncludeOption IncludeBranding { get; }
        IncludeOption AddWatermark { get; }
        bool IncludeGreenScreen { get; }
        UiStyle PreferredUiStyle { get; }

        Uri NewDestinationUri { get; }
        /// <summary>
        /// Method form of NewDestinationUri that also takes the file being shared.
        /// </summary>
        Uri NewDestinationUriWithFileContextParam(string fileToShare);
        Func<PublishSummary, bool> DestinationFilter { get; }
        Func<Publish, bool> PublishValidator { get; }
        Brush DestinationsTitleBackgroundNew { get; }

        string CannotUploadNotSupportedFileType { get; }
        string DestinationsRemoveConfirmationBodyText { get; }
        string DestinationsRemoveConfirmationSuccessMessage { get; }
        string ExportFilenameControlText { get; }
        string ImportFilenameControlText { get; }
        string RelinkAllShares { get; }
        string RemoveDestinationText { get; }
        string ShareButtonText { get; }
    }
}
