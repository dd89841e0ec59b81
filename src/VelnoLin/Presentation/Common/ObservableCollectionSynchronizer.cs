using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace VelnoLin.Presentation.Common
{
    /// <summary>
    /// Mirrors a sequence of models into an observable collection of their view models: each
    /// <see cref="Synchronize"/> removes the view models of the models that are gone, makes one for
    /// each new model and puts them into the order of the models, keeping the view models of the
    /// models that stay. Given the UI dispatcher, it changes the collection there, since a view may bind it.
    /// </summary>
    /// <typeparam name="TModel">The model type.</typeparam>
    /// <typeparam name="TViewModel">The view model type.</typeparam>
    public class ObservableCollectionSynchronizer<TModel, TViewModel>
    {
        private readonly Func<TModel, TViewModel> _constructViewModel;
        private readonly Action<TModel, Exception> _onConstructException;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly List<TModel> _models = new List<TModel>();

        /// <param name="constructViewModel">Makes the view model of a model.</param>
        /// <param name="onConstructException">Told of a model whose view model could not be made; that model
        /// gets no view model. It is called after the collection is synchronized, so it may synchronize again.</param>
        /// <param name="dispatcherContext">The UI dispatcher on which the collection changes; none changes it on the caller's thread.</param>
        public ObservableCollectionSynchronizer(Func<TModel, TViewModel> constructViewModel, Action<TModel, Exception> onConstructException, IUIDispatcherContext dispatcherContext = null)
        {
            _constructViewModel = constructViewModel;
            _onConstructException = onConstructException;
            _dispatcherContext = dispatcherContext;
        }

        /// <summary>
        /// The view models, in the order of their models.
        /// </summary>
        public ObservableCollection<TViewModel> ObservableCollection { get; } = new ObservableCollection<TViewModel>();

        /// <summary>
        /// Brings the view models in line with the <paramref name="models"/>; null counts as none.
        /// </summary>
        public void Synchronize(IEnumerable<TModel> models)
        {
            if (_dispatcherContext != null && _dispatcherContext.IsDispatchRequired)
            {
                _dispatcherContext.Invoke(() => Synchronize(models));
                return;
            }

            var targetModels = models?.ToList() ?? new List<TModel>();
            var failures = new List<Tuple<TModel, Exception>>();

            for (var index = _models.Count - 1; index >= 0; index--)
            {
                if (!targetModels.Contains(_models[index]))
                    RemoveAt(index);
            }

            var position = 0;
            foreach (var model in targetModels)
            {
                var existingIndex = _models.IndexOf(model, position);
                if (existingIndex == position)
                {
                    position++;
                    continue;
                }

                if (existingIndex > position)
                {
                    _models.RemoveAt(existingIndex);
                    _models.Insert(position, model);
                    ObservableCollection.Move(existingIndex, position);
                    position++;
                    continue;
                }

                TViewModel viewModel;
                try
                {
                    viewModel = _constructViewModel(model);
                }
                catch (Exception exception)
                {
                    failures.Add(Tuple.Create(model, exception));
                    continue;
                }

                _models.Insert(position, model);
                ObservableCollection.Insert(position, viewModel);
                position++;
            }

            // What is left behind the last position belongs to a model that the models now list
            // fewer times than before.
            while (_models.Count > position)
                RemoveAt(_models.Count - 1);

            foreach (var failure in failures)
                _onConstructException?.Invoke(failure.Item1, failure.Item2);
        }

        private void RemoveAt(int index)
        {
            _models.RemoveAt(index);
            ObservableCollection.RemoveAt(index);
        }
    }
}
