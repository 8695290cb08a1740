/*
 * Top node of a destination's publish tree. Loading children fetches the destination's publish
 * summaries for editing, keeps those the UI configuration's DestinationFilter accepts, and wraps
 * each in a PublishTreeChildVm. Resetting empties Children and sets MaxNumberGroupsDisplayed back
 * to zero.
 */
using System.Collections.Generic;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Interfaces;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.ViewModels
{
    public class PublishTreeRootVm : PublishTreeItemVm
    {
        private readonly ILibraryClient _servicesProvider;
        private readonly IUiConfiguration _uiConfiguration;

        public PublishTreeRootVm(ILibraryClient servicesProvider, Destination destination, IUiConfiguration uiConfiguration)
            : base(destination, null)
        {
            _servicesProvider = servicesProvider;
            _uiConfiguration = uiConfiguration;
        }

        public string DestinationName => Destination.Name;

        public int MaxNumberGroupsDisplayed { get; set; }

        public override void ClearChildrenAndReset()
        {
            Children.Clear();
            MaxNumberGroupsDisplayed = 0;
        }

        protected override void LoadChildren()
        {
            // Without a destination there is nothing to query, so Children stays empty.
            if (Destination == default(Destination))
            {
                return;
            }

            var publishSummaries = _servicesProvider.GetPublishSummariesForDestination(Destination.Id, isForEdit: true);

            var children = new List<PublishSummary>();

            foreach (var child in publishSummaries)
            {
                // The filter is a predicate over each PublishSummary; returning false drops that
                // summary from the tree.
                var filter = _uiConfiguration.DestinationFilter;

                if (filter(child))
                {
                    children.Add(child);
                }
            }

            // Filtering finishes before anything is added to Children, so bound views only see
            // accepted summaries, in the order the service returned them.
            children.ForEach(x =>
            {
                Children.Add(new PublishTreeChildVm(Destination, x, _servicesProvider, _uiConfiguration));
            });
        }
    }
}
