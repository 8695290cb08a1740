/*
 * Builds a folder entry of the publish tree from a publish summary, using the summary's title both
 * as the shown title and as the sort key.
 */
namespace SharedLibrary.Product.UI.ViewModels
{
    using SharedLibrary.Product.Services.Clients;
    using SharedLibrary.Product.UI.Interfaces;

    using ObsaDex.CloudServices.Api.Apis.Library.Model;

    public partial class FolderPublishVm
    {
        /// <summary>
        /// Short form for a summary shown with no destination, parent or configuration; it passes
        /// nulls to the full constructor.
        /// </summary>
        public FolderPublishVm(ILibraryClient servicesProvider, PublishSummary publishSummary)
            : this(servicesProvider, null, publishSummary, null, null)
        {
        }

        public FolderPublishVm(ILibraryClient servicesProvider, Destination destination, PublishSummary publishSummary, PublishTreeItemVm parentVm, IUiConfiguration uiConfiguration)
            : base(destination, parentVm)
        {
            this._servicesProvider = servicesProvider;
            this._publishSummary = publishSummary;
            this._uiConfiguration = uiConfiguration;
            // publishSummary must not be null, since its Title is read here.
            this.OriginalTitle = publishSummary.Title;
            this.SortingName = publishSummary.Title;
        }

        public string FileName => this.OriginalTitle;
    }
}
