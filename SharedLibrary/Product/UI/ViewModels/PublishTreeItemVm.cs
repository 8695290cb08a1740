/*
 * Base node for the lazily loaded publish tree. Each node starts with a single null placeholder
 * child, so the tree view shows an expander. Expanding a node whose only child is that placeholder
 * calls LoadChildren, which derived nodes override to supply real children. Depth counts the steps
 * from the root, and a node without a parent stays at 0.
 */
namespace SharedLibrary.Product.UI.ViewModels
{
    using System.Collections.ObjectModel;

    using ObsaDex.CloudServices.Api.Apis.Library.Model;

    public partial class PublishTreeItemVm : ViewModelBase
    {
        /// <summary>
        /// Null is the only value a constant of a class type can hold; HasDummyChild compares
        /// against it.
        /// </summary>
        protected const PublishTreeItemVm DummyChild = null;

        private readonly Destination _destination;
        private readonly PublishTreeItemVm _parent;

        private bool _isSelected;
        private bool _isExpanded;

        public PublishTreeItemVm(
            Destination destination,
            PublishTreeItemVm parentVm)
        {
            this._destination = destination;
            this.Children = new ObservableCollection<PublishTreeItemVm> {DummyChild};
            this._parent = parentVm;
            if (parentVm != null)
            {
                this.Depth = parentVm.Depth + 1;
            }
        }

        public Destination Destination => this._destination;

        public PublishTreeItemVm Parent => this._parent;

        public bool HasDummyChild => this.Children.Count == 1 && this.Children[0] == DummyChild;

        public int Depth { get; private set; }

        public string GroupName
        {
            get
            {
                // Folder destinations are grouped by their Url, using a case-sensitive match on
                // the type name; every other type gives an empty string.
                return "FolderDestination".Equals(this.Destination.Type) ? this.Destination.Url : string.Empty;
            }
        }

        public string SortingName { get; protected set; }

        public ObservableCollection<PublishTreeItemVm> Children { get; protected set; }

        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }

            set
            {
                this._isSelected = value;
                this.OnPropertyChanged();
            }
        }

        public bool IsExpanded
        {
            get
            {
                return this._isExpanded;
            }

            set
            {
                this._isExpanded = value;
                this.OnPropertyChanged();

                // Children load only while the placeholder is the sole child, so a node expanded
                // again keeps the children it already loaded.
                if (this._isExpanded && this.HasDummyChild)
                {
                    this.LoadChildren();
                }
            }
        }

        /// <summary>
        /// Does nothing by default; derived nodes override it to restore the placeholder.
        /// </summary>
        public virtual void ClearChildrenAndReset()
        {
        }

        protected virtual void LoadChildren()
        {
        }
    }
}
