// Stand-in for the behaviours library (System.Windows.Interactivity), which no registry here serves: a behaviour
// is attached to one element, which it keeps as AssociatedObject, and detached again. Only the members the
// project calls.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(T element)
        {
            AssociatedObject = element;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }
    }
}
