// A stand-in for System.Windows.Interactivity (the Blend SDK behaviours): see Behaviors.cs for what it does.
// This file: the behaviours and triggers of an element, created on first use and attached to it.
namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "Behaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "Triggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            return GetOrCreate<BehaviorCollection, Behavior>(obj, BehaviorsProperty);
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            return GetOrCreate<TriggerCollection, TriggerBase>(obj, TriggersProperty);
        }

        private static TCollection GetOrCreate<TCollection, TItem>(DependencyObject obj, DependencyProperty property)
            where TCollection : AttachableCollection<TItem>, new()
            where TItem : class, IAttachedObject
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            var collection = (TCollection)obj.GetValue(property);
            if (collection == null)
            {
                collection = new TCollection();
                obj.SetValue(property, collection);
                collection.Attach(obj);
            }

            return collection;
        }
    }
}
