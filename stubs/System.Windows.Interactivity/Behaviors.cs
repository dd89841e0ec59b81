// A stand-in for System.Windows.Interactivity (the Blend SDK behaviours), written from its callers in this tree.
// It does the work for real: a behaviour, trigger or action added to Interaction.GetBehaviors/GetTriggers of an
// element is attached to it (AssociatedObject set, then OnAttached), and detached again when it is removed or the
// collection is cleared (OnDetaching, then AssociatedObject cleared). As in the library, behaviours, triggers and actions
// are Freezables (Animatable) in FreezableCollections held in the element's attached properties, so WPF hands them the
// element's inheritance context and bindings on their properties resolve against its DataContext. They are never
// frozen. Not here: the designer support of Blend.
// This file: the attach/detach plumbing, Behavior and BehaviorCollection.
namespace System.Windows.Interactivity
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Windows.Media.Animation;

    /// <summary>
    /// An object that is attached to one element at a time.
    /// </summary>
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    /// <summary>
    /// Holds the element an attached object belongs to, and checks its type.
    /// </summary>
    internal sealed class Attachment
    {
        private readonly Type _associatedType;

        internal Attachment(Type associatedType)
        {
            _associatedType = associatedType;
        }

        internal DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// Returns false when the object is attached to <paramref name="dependencyObject"/> already.
        /// </summary>
        internal bool Begin(object owner, DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, AssociatedObject))
            {
                return false;
            }

            if (AssociatedObject != null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                    "{0} is attached to an element already and cannot be attached to a second one.", owner.GetType().Name));
            }

            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                    "{0} can only be attached to a {1}, not to a {2}.", owner.GetType().Name, _associatedType.Name, dependencyObject.GetType().Name));
            }

            AssociatedObject = dependencyObject;
            return dependencyObject != null;
        }

        internal void End()
        {
            AssociatedObject = null;
        }
    }

    /// <summary>
    /// Adds behaviour to the element it is attached to.
    /// </summary>
    public abstract class Behavior : Animatable, IAttachedObject
    {
        private readonly Attachment _attachment;

        internal Behavior(Type associatedType)
        {
            _attachment = new Attachment(associatedType);
        }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        protected DependencyObject AssociatedObject => _attachment.AssociatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (_attachment.Begin(this, dependencyObject))
            {
                OnAttached();
            }
        }

        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            // OnDetaching still sees the element, so handlers can be taken off it.
            OnDetaching();
            _attachment.End();
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// A behaviour for elements of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// A collection whose items are attached to the element the collection belongs to.
    /// </summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject where T : DependencyObject, IAttachedObject
    {
        // The items as last reported: a reset (Clear) does not name the items it removed.
        private readonly List<T> _items = new List<T>();

        protected AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, AssociatedObject))
            {
                return;
            }

            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The collection is attached to an element already.");
            }

            AssociatedObject = dependencyObject;
            foreach (var item in this)
            {
                item.Attach(dependencyObject);
            }
        }

        public void Detach()
        {
            foreach (var item in this)
            {
                item.Detach();
            }

            AssociatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var item in _items)
                {
                    item.Detach();
                }

                _items.Clear();
            }

            foreach (T item in e.OldItems ?? new T[0])
            {
                item.Detach();
                _items.Remove(item);
            }

            foreach (T item in e.NewItems ?? new T[0])
            {
                if (item == null)
                {
                    throw new ArgumentNullException(nameof(item));
                }

                if (_items.Contains(item))
                {
                    throw new InvalidOperationException("The item is in the collection already.");
                }

                _items.Add(item);
                if (AssociatedObject != null)
                {
                    item.Attach(AssociatedObject);
                }
            }
        }
    }

    /// <summary>
    /// The behaviours of one element.
    /// </summary>
    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
    }
}
