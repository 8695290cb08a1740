/*
 * Wraps one publish as a leaf under its parent. It inherits the parent's destination, uses the
 * file name as both its display name and its sort name, and clears its children.
 */
namespace SharedLibrary.Product.UI.ViewModels
{
    using SharedLibrary.Product.UI.Interfaces;

    using ObsaDex.CloudServices.Api.Apis.Library.Model;

    /// <summary>
    /// One publish (a shared file) in a destination's tree.
    /// </summary>
    public class PublishVm : PublishTreeItemVm
    {
        public PublishVm(Publish publish, PublishTreeItemVm parentVm, IUiConfiguration uiConfiguration)
            : base(parentVm.Destination, parentVm)
        {
            this.Publish = publish;
            this.OriginalTitle = publish.FileName;
            this.SortingName = publish.FileName;
            this.Children.Clear();
        }

        public Publish Publish { get; private set; }
    }
}
