/*
 * Builds the folder level of a publish tree from a shared PublishSummary. Each folder node creates
 * child folder nodes and leaf PublishVm items only when it is expanded, and it reports a title
 * that counts the unpublished shares. ClearChildrenAndReset puts the placeholder child back, so
 * the next expansion reloads the children through LoadChildren.
 */
namespace SharedLibrary.Product.UI.ViewModels
{
    using System;
    using System.Linq;

    using SharedLibrary.Product.Services.Clients;
    using SharedLibrary.Product.UI.Interfaces;

    using ObsaDex.CloudServices.Api.Apis.Library.Model;

    public partial class FolderPublishVm : PublishTreeItemVm
    {
        private readonly ILibraryClient _servicesProvider;
        private readonly PublishSummary _publishSummary;
        private readonly IUiConfiguration _uiConfiguration;

        public PublishSummary PublishSummary => this._publishSummary;

        /// <summary>
        /// Fills the configured RelinkAllShares format with the destination name as {0}, the number
        /// of shares not yet published as {1} and the total share count as {2}; for example, 5
        /// shares with 2 published give {1}=3 and {2}=5.
        /// </summary>
        public string PublishSummaryTitle => string.Format(
            this._uiConfiguration.RelinkAllShares,
            this.Destination.Detail.Name, 
            this._publishSummary.Summary.Count(share => !share.IsPublished),
            this._publishSummary.Summary.Count());

        public override void ClearChildrenAndReset()
        {
            // Distinct folder ids in the summary that match this node's GroupName; the query is
            // deferred and runs only at the Any check below.
            var childFolderIds = this._publishSummary.Summary.Where(x => x.PublishFolderId == this.GroupName)
                .Select(child => child.PublishFolderId).Distinct();

            this.Children.Clear();
            // Restoring the single null placeholder makes HasDummyChild true again, so the next
            // expansion reloads the children.
            this.Children.Add(DummyChild);

            if (childFolderIds.Any())
            {
                // Only folder destinations are expanded automatically; because the placeholder was
                // just restored, setting IsExpanded here calls LoadChildren at once through the
                // base setter.
                if (this.Destination is FolderDestination)
                {
                    this.IsExpanded = true;
                }
            }

            this.OnPropertyChanged(nameof(PublishSummaryTitle));
        }

        /// <summary>
        /// Called by the base IsExpanded setter when the placeholder is the only child. The
        /// placeholder is cleared first, then one folder node is added per distinct matching folder
        /// id, then the leaf items.
        /// </summary>
        protected override void LoadChildren()
        {
            this.Children.Clear();
            var childFolderIds = this._publishSummary.Summary.Where(
                    x => x.PublishFolderId == this.GroupName)
                .Select(child => child.PublishFolderId).Distinct();

            foreach (var child in childFolderIds)
            {
                this.Children.Add(
                    new FolderPublishVm(this._servicesProvider, this.Destination, this._publishSummary, this, this._uiConfiguration));
            }

            // Selects shares that have no folder id, or whose folder id matches no child folder's
            // GroupName. ToList runs the query once, before the loop adds more children. The
            // null-conditional access tolerates null entries.
            var publishesWithoutFolder = this._publishSummary.Summary.Where(
                    x =>
                        string.IsNullOrEmpty(x.PublishFolderId)
                        || this.Children.All(publishFolder => x.PublishFolderId != publishFolder?.GroupName)).ToList();

            foreach (var publish in publishesWithoutFolder)
            {
                this.Children.Add(
                    new PublishVm(
                        publish,
                        this,
                        this._uiConfiguration));
            }
        }
    }
}
