/*
 * Builds a tree node for one publish summary. The base gets the destination and no parent, and the
 * summary's title becomes both the display and the sort name. LoadChildren fills the node with one
 * PublishVm per entry in the summary's Summary list.
 */
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Interfaces;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels
{
    /// <summary>
    /// One group of a destination's publishes under the destination's root; its children are the publishes.
    /// </summary>
    public class PublishTreeChildVm : PublishTreeItemVm
    {
        private readonly PublishSummary _publishSummary;
        private readonly IUiConfiguration _uiConfiguration;

        public PublishTreeChildVm(Destination destination, PublishSummary publishSummary, ILibraryClient servicesProvider, IUiConfiguration uiConfiguration)
            : base(destination, null)
        {
            _publishSummary = publishSummary;
            _uiConfiguration = uiConfiguration;
            OriginalTitle = publishSummary.Title;
            SortingName = publishSummary.Title;
        }

        public PublishSummary PublishSummary => _publishSummary;

        protected override void LoadChildren()
        {
            // Clearing first removes anything there before, including an earlier load, so running
            // this twice gives one set of children, not two; each PublishVm gets this node as its
            // parent.
            Children.Clear();
            _publishSummary.Summary.ForEach(publish => Children.Add(new PublishVm(publish, this, _uiConfiguration)));
        }
    }
}
