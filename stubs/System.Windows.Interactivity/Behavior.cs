// Stand-in for System.Windows.Interactivity's Behavior<T> (Blend SDK): attaches to one object and calls OnAttached (OnDetaching is there for behaviors to override).
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (this.AssociatedObject != null)
                throw new InvalidOperationException("The behavior is already attached.");
            this.AssociatedObject = (T)dependencyObject;
            this.OnAttached();
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
