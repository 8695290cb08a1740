/*
 * Destination item used when the user may not choose a destination. Whatever is assigned, it
 * always reports itself as selected.
 */
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Interfaces;

namespace SharedLibrary.Product.UI.ViewModels
{
    public class StubCloudDestinationVm : CloudDestinationVm
    {
        public StubCloudDestinationVm(ILibraryClient servicesProvider, IUiConfiguration uiConfiguration)
            : base(servicesProvider, uiConfiguration)
        {
        }

        public override bool IsSelected
        {
            get
            {
                // Returning true regardless of the stored value makes selection scans always pick
                // this item.
                return true;
            }
            set
            {
                _isSelected = value;
            }
        }

        private bool _isSelected;
    }
}
