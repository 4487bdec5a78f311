// Stand-in for the behaviours library (System.Windows.Interactivity), which no registry here serves: the base
// of a behaviour, which works on the element it is attached to (AssociatedObject). Nothing in the project
// attaches one, so no attaching is offered. Only the members the project calls.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }
    }
}
