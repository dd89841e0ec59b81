using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets
{
    /// <summary>
    /// Base of the widget models: id, category and a typed context. The catalog keeps one instance
    /// as a prototype and hands out clones, each bound to the context it was asked for.
    /// </summary>
    public abstract class WidgetModelBase<TContext> : IWidgetModel<TContext>, INotifyPropertyChanged
    {
        private TContext _context;

        protected WidgetModelBase(string id, WidgetCategoryModel category)
        {
            Id = id;
            Category = category;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; }

        public WidgetCategoryModel Category { get; }

        /// <summary>
        /// By default the context type itself; widgets that need a narrower context list it here.
        /// </summary>
        public virtual IEnumerable<Type> AcceptableContextTypes => new[] { typeof(TContext) };

        /// <summary>
        /// Setting another context calls ContextChanged with the old and the new one, then raises
        /// PropertyChanged; setting the same one does nothing.
        /// </summary>
        public TContext Context
        {
            get => _context;
            set
            {
                if (EqualityComparer<TContext>.Default.Equals(_context, value))
                    return;

                var oldValue = _context;
                _context = value;
                ContextChanged(oldValue, value);
                RaisePropertyChanged(nameof(Context));
            }
        }

        /// <summary>
        /// Drops the context.
        /// </summary>
        public virtual void Reset()
        {
            Context = default;
        }

        /// <summary>
        /// A context fits when it is set and is an instance of one of AcceptableContextTypes.
        /// </summary>
        public virtual bool IsReadyForContext(TContext context)
        {
            return context != null && AcceptableContextTypes.Any(type => type.IsInstanceOfType(context));
        }

        /// <summary>
        /// A shallow copy without the subscribers of this instance; subclasses replace what must not
        /// be shared.
        /// </summary>
        public virtual IWidgetModel<TContext> Clone()
        {
            var clone = (WidgetModelBase<TContext>)MemberwiseClone();
            clone.PropertyChanged = null;
            return clone;
        }

        protected virtual void ContextChanged(TContext oldValue, TContext newValue)
        {
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
