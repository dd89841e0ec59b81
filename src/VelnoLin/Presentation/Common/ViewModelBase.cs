using System;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Common
{
    /// <summary>
    /// Base of the view models: property change notice through <see cref="NotifyPropertyChangedBase"/> and the
    /// dispose pattern, where a derived view model releases its subscriptions in <see cref="Dispose(bool)"/>.
    /// </summary>
    public abstract class ViewModelBase : NotifyPropertyChangedBase, IDisposable
    {
        ~ViewModelBase()
        {
            Dispose(false);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases what the view model holds; <paramref name="isDisposing"/> is false when the finalizer calls it.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
        }
    }

    /// <summary>
    /// A view model of one model: setting <see cref="Model"/> to another instance calls <see cref="ModelChanged"/>
    /// and raises PropertyChanged for Model.
    /// </summary>
    public abstract class ViewModelBase<TModel> : ViewModelBase, IViewModel<TModel> where TModel : class
    {
        private TModel _model;

        public TModel Model
        {
            get { return _model; }
            set
            {
                var oldModel = _model;
                CompareSetRaiseProperty(ref _model, value, null, () => ModelChanged(oldModel, value), () => Model);
            }
        }

        /// <summary>
        /// Called after the model is replaced and before PropertyChanged is raised for it.
        /// </summary>
        protected virtual void ModelChanged(TModel oldModel, TModel newModel)
        {
        }
    }
}
