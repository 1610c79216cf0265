// Stands in for System.Windows.Interactivity's Interaction: the attached Behaviors and Triggers collections of an
// element. Each is made the first time it is asked for (XAML adds its items to it) and attaches what it holds.
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        // Registered under other names than the XAML properties, so that XAML adds to the collection it is given.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            return GetCollection(obj, BehaviorsProperty, () => new BehaviorCollection());
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            return GetCollection(obj, TriggersProperty, () => new TriggerCollection());
        }

        private static T GetCollection<T>(DependencyObject obj, DependencyProperty property, Func<T> create) where T : class, IAttachedObject
        {
            if (!(obj.GetValue(property) is T collection))
            {
                collection = create();
                obj.SetValue(property, collection);
                collection.Attach(obj);
            }
            return collection;
        }
    }

    /// <summary>What can be attached to one element at a time.</summary>
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    /// <summary>A collection that attaches its items to the element it is attached to, as they come and go.</summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject where T : DependencyObject, IAttachedObject
    {
        private T[] _attached = new T[0];

        protected AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (sender, e) => Refresh();
        }

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            Refresh();
        }

        public void Detach()
        {
            AssociatedObject = null;
            Refresh();
        }

        private void Refresh()
        {
            var now = AssociatedObject == null ? new T[0] : this.ToArray();
            foreach (var item in _attached.Except(now))
            {
                item.Detach();
            }
            foreach (var item in now.Except(_attached))
            {
                item.Attach(AssociatedObject);
            }
            _attached = now;
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }
}
