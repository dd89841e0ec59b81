/*
 * Gives view filters a common base that stores a typed input and output model, turning the untyped
 * IFilterData passed to SetInput and SetOutput into TFilterData. Derived filters implement Apply
 * and IsEqualTo, read InputModel and OutputModel, and change settings through ChangeParameter so
 * that listeners get a FilterParameters change notification. Disposing disposes whichever models
 * implement IDisposable, then drops both references; later calls do nothing.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Business.MediaManagement.Filters
{
    public abstract class FilterBase<TFilterData> : NotifyPropertyChangedBase, IFenterixViewFilter
        where TFilterData : class, IFilterData
    {
        private bool _disposed;
        /// <summary>
        /// Statics in a generic class exist once per closed type, so each TFilterData argument gets
        /// its own mapper instance.
        /// </summary>
        private static GenericTypeMapper mapper = new GenericTypeMapper();

        [Mapper]
        public static GenericTypeMapper Mapper { get => mapper; private set => mapper = value; }

        #region Ctor

        protected FilterBase()
        {
            // The name comes from the runtime type, so each concrete filter is labelled with its
            // own class name.
            FilterParameters = new MetaType(() => GetType().Name);
        }

        #endregion

        #region IFenterixViewFilter

        public virtual void Initialize(IFenterixContainer container)
        {
        }

        public MetaType FilterParameters { get; protected set; }

        public virtual object TryCreateCustomFilterUi()
        {
            return null;
        }

        /// <summary>
        /// Throws FenterixInvalidArgumentException for null or for data that is not TFilterData, leaving
        /// the previous model in place.
        /// </summary>
        public void SetInput(IFilterData inputModel)
        {
            InputModel = GetFilterData(inputModel);
        }

        public void SetOutput(IFilterData outputModel)
        {
            OutputModel = GetFilterData(outputModel);
        }

        public abstract void Apply();

        public abstract bool IsEqualTo(IFenterixViewFilter other);

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Helpers

        protected TFilterData InputModel { get; private set; }

        protected TFilterData OutputModel { get; private set; }

        private TFilterData GetFilterData(IFilterData filterData)
        {
            // The as-cast gives null both for a null argument and for data of another type, so
            // this single check rejects both cases.
            var filterData2D = filterData as TFilterData;
            if (filterData2D == null)
            {
                throw new FenterixInvalidArgumentException("Null or not IFilterData2D instance.", nameof(filterData), filterData);
            }
            return filterData2D;
        }

        protected void ChangeParameter(Action setter)
        {
            // The setter runs before the notification, so listeners that react to FilterParameters
            // already see the new value. The event fires even when the setter leaves everything
            // unchanged.
            setter();
            OnParametersChanged();
        }

        protected void OnParametersChanged()
        {
            RaisePropertyChanged(nameof(FilterParameters));
        }
        #endregion

        #region Implementation

        protected virtual void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls no-ops, so the models are never disposed
            // twice.
            if (_disposed)
            {
                return;
            }
            // When disposing is false, only the references below are cleared and the models are
            // not disposed.
            if (disposing)
            {
                // Dispose resource managed here. (Example: ioHandles, etc.)
                var disposable = InputModel as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                var disposable1 = OutputModel as IDisposable;
                if (disposable1 != null)
                {
                    disposable1.Dispose();
                }
            }
            // These are cleared on both paths, so the filter holds no model afterwards until
            // SetInput or SetOutput assigns a new one.
            InputModel = null;
            OutputModel = null;
            _disposed = true;
        }

        #endregion
    }
}
