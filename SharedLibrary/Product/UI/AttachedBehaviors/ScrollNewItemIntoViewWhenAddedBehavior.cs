/*
 * Brings the last item of each "Add" notification into view in an ItemsControl. It does this by
 * subscribing to the control's ItemsSource collection-changed event while the behavior is attached
 * and unsubscribing when it detaches.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SharedLibrary.Product.UI.AttachedBehaviors
{
    public class ScrollNewItemIntoViewWhenAddedBehavior : Behavior<ItemsControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // ItemsSource is read only here and in OnDetaching, so it must already be set at
            // attach time to be watched.
            var octv = AssociatedObject.ItemsSource as INotifyCollectionChanged;

            if (octv != null)
            {
                octv.CollectionChanged += OnCollectionChanged;
            }
        }

        protected override void OnDetaching()
        {
            var octv = AssociatedObject.ItemsSource as INotifyCollectionChanged;

            if (octv != null)
            {
                octv.CollectionChanged -= OnCollectionChanged;
            }

            base.OnDetaching();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            if (eventArgs.Action != NotifyCollectionChangedAction.Add || eventArgs.NewItems == null || eventArgs.NewItems.Count == 0)
            {
                return;
            }

            // For a multi-item add, only the last new item is targeted. ContainerFromItem gives
            // null when that item has no generated container yet, which the null-conditional call
            // then skips.
            var container = AssociatedObject.ItemContainerGenerator.ContainerFromItem(eventArgs.NewItems[eventArgs.NewItems.Count - 1]) as FrameworkElement;
            container?.BringIntoView();
        }
    }
}
