/*
 * Adds a constructor that takes only a title from a publish summary, with no destination and no
 * parent. It also adds helpers that collapse children, skipping the DummyChild placeholder. The
 * recursive helper closes every loaded descendant; the depth-limited one closes only direct loaded
 * children whose Depth is greater than this item's, and does not recurse.
 */
namespace SharedLibrary.Product.UI.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;

    using SharedLibrary.Product.Services.Clients;

    using ObsaDex.CloudServices.Api.Apis.Library.Model;

    public partial class PublishTreeItemVm
    {
        public PublishTreeItemVm(ILibraryClient servicesProvider, PublishSummary publishSummary)
            : this((Destination)null, null)
        {
            this.OriginalTitle = publishSummary.Title;
        }

        public string OriginalTitle { get; protected set; }

        /// <summary>
        /// The loaded children (without the placeholder that stands for children not loaded yet).
        /// </summary>
        public IEnumerable<PublishTreeItemVm> OpenTreeItems => this.Children.Where(child => child != DummyChild);

        public void CollapseChildren_Recursive()
        {
            foreach (var child in this.OpenTreeItems)
            {
                // The child's subtree is closed before the child itself, so the whole branch ends
                // up collapsed, not just the top level.
                child.CollapseChildren_Recursive();
                child.IsExpanded = false;
            }
        }

        public void CollapseChildren_LimitByDepth()
        {
            foreach (var child in this.OpenTreeItems.Where(child => child.Depth > this.Depth))
            {
                child.IsExpanded = false;
            }
        }
    }
}
