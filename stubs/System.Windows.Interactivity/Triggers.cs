// A stand-in for System.Windows.Interactivity (the Blend SDK behaviours): see Behaviors.cs for what it does.
// This file: triggers and actions. An EventTrigger listens to the named CLR event of the element it is attached to
// and invokes its actions with the event's arguments; detaching takes the handler off again.
namespace System.Windows.Interactivity
{
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Something that a trigger does.
    /// </summary>
    public abstract class TriggerAction : Animatable, IAttachedObject
    {
        private readonly Attachment _attachment;

        internal TriggerAction(Type associatedType)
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

            OnDetaching();
            _attachment.End();
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected abstract void Invoke(object parameter);

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }

        internal void CallInvoke(object parameter)
        {
            if (AssociatedObject != null)
            {
                Invoke(parameter);
            }
        }
    }

    /// <summary>
    /// An action for elements of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// An action that works on <see cref="TargetObject"/>, or on the element it is attached to while that is not set.
    /// </summary>
    public abstract class TargetedTriggerAction : TriggerAction
    {
        public static readonly DependencyProperty TargetObjectProperty = DependencyProperty.Register(
            nameof(TargetObject), typeof(object), typeof(TargetedTriggerAction), new PropertyMetadata(null));

        protected TargetedTriggerAction() : base(typeof(DependencyObject))
        {
        }

        public object TargetObject
        {
            get { return GetValue(TargetObjectProperty); }
            set { SetValue(TargetObjectProperty, value); }
        }

        protected object Target => TargetObject ?? AssociatedObject;
    }

    /// <summary>
    /// The actions of one trigger; they are attached to the trigger's element.
    /// </summary>
    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
    }

    /// <summary>
    /// Invokes its actions when something happens on the element it is attached to.
    /// </summary>
    public abstract class TriggerBase : Animatable, IAttachedObject
    {
        // A property, not a field, so the actions get the trigger's inheritance context.
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(Actions), typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        private readonly Attachment _attachment;

        internal TriggerBase(Type associatedType)
        {
            _attachment = new Attachment(associatedType);
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsPropertyKey.DependencyProperty);

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        protected DependencyObject AssociatedObject => _attachment.AssociatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (_attachment.Begin(this, dependencyObject))
            {
                Actions.Attach(dependencyObject);
                OnAttached();
            }
        }

        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            OnDetaching();
            Actions.Detach();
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

        protected void InvokeActions(object parameter)
        {
            // A copy, so an action may change the collection.
            foreach (var action in Actions.ToArray())
            {
                action.CallInvoke(parameter);
            }
        }
    }

    /// <summary>
    /// Invokes its actions when the element it is attached to raises the event named <see cref="EventName"/>.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        private static readonly MethodInfo OnEventMethod = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);

        private string _eventName;
        private object _source;
        private EventInfo _event;
        private Delegate _handler;

        public EventTrigger() : base(typeof(DependencyObject))
        {
        }

        public string EventName
        {
            get { return _eventName; }
            set
            {
                if (value == _eventName)
                {
                    return;
                }

                Unhook();
                _eventName = value;
                Hook();
            }
        }

        protected override void OnAttached()
        {
            Hook();
        }

        protected override void OnDetaching()
        {
            Unhook();
        }

        private void OnEvent(object eventArgs)
        {
            InvokeActions(eventArgs);
        }

        private void Hook()
        {
            var source = AssociatedObject;
            if (source == null || string.IsNullOrEmpty(_eventName))
            {
                return;
            }

            var eventInfo = source.GetType().GetEvent(_eventName);
            if (eventInfo == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "The event '{0}' does not exist on type '{1}'.", _eventName, source.GetType().Name));
            }

            // A handler of the event's own delegate type that hands the event arguments (the last parameter) on.
            var parameters = eventInfo.EventHandlerType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression eventArgs = parameters.Length == 0
                ? (Expression)Expression.Constant(null)
                : Expression.Convert(parameters[parameters.Length - 1], typeof(object));
            var handler = Expression.Lambda(eventInfo.EventHandlerType, Expression.Call(Expression.Constant(this), OnEventMethod, eventArgs), parameters).Compile();

            eventInfo.AddEventHandler(source, handler);
            _source = source;
            _event = eventInfo;
            _handler = handler;
        }

        private void Unhook()
        {
            if (_handler == null)
            {
                return;
            }

            _event.RemoveEventHandler(_source, _handler);
            _source = null;
            _event = null;
            _handler = null;
        }
    }

    /// <summary>
    /// The triggers of one element.
    /// </summary>
    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
    }

    /// <summary>
    /// Names the trigger that a designer adds with an action: metadata for a design tool, not read at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DefaultTriggerAttribute : Attribute
    {
        public DefaultTriggerAttribute(Type targetType, Type triggerType, object parameter)
        {
        }
    }
}
