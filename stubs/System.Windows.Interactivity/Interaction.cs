// A stand-in for System.Windows.Interactivity (the Blend SDK behaviours): see Behaviors.cs for what it does.
// This file: the behaviours and triggers of an element, created on first use, set as its attached property values
// (which gives them its inheritance context) and attached to it.
namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        // Registered under other names than the XAML properties, as in the library, so that XAML reaches the
        // collections through GetBehaviors/GetTriggers (which create and attach them), not through the properties.
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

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
            where TItem : DependencyObject, IAttachedObject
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
