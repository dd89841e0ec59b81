/*
 * Creates media-frame view models through the container and runs registered creation hooks on each
 * one. The model-based overload resolves by a key equal to the model's runtime type name, assigns
 * the model, and then runs the hooks. The generic overload resolves by type alone and runs the
 * hooks without assigning a model.
 */
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using System;
using System.Collections.Generic;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    public class MediaFrameViewModelFactory
        : IMediaFrameViewModelFactory, IMediaFrameViewModelInterceptor
    {
        private readonly IFenterixContainer _container;
        private readonly ILogger _logger;
        private readonly List<Action<IMediaFrameViewModel>> _creationHooks;

        public MediaFrameViewModelFactory(IFenterixContainer container, ILoggerService loggerService)
        {
            _container = container;
            _logger = loggerService.GetLogger(GetType());
            _creationHooks = new List<Action<IMediaFrameViewModel>>();
        }

        public IMediaFrameViewModel CreateViewModel(IMediaFrameModel model)
        {
            _logger.Debug("Creating View Model for model with id " + model.Guid.ToString());

            // Type.ToString gives the namespace-qualified name, so container registrations must
            // use exactly that string as their key.
            var viewModel =
                _container.Resolve<IMediaFrameViewModel>(model.GetType().ToString());

            // When resolution yields null, null is returned at once, so neither the model
            // assignment nor any hook runs.
            if (viewModel == null)
            {
                return viewModel;
            }

            ((IViewModel<IMediaFrameModel>)viewModel).Model = model;

            SetupViewModel(viewModel);

            return viewModel;
        }

        public T CreateViewModel<T>() where T : IMediaFrameViewModel
        {
            var viewModel =
                _container.Resolve<T>();

            SetupViewModel(viewModel);

            return viewModel;
        }

        public void RegisterOnCreated(Action<IMediaFrameViewModel> action)
        {
            RegisterOnCreated<IMediaFrameViewModel>(action);
        }

        public void RegisterOnCreated<T>(Action<T> action) where T : IMediaFrameViewModel
        {
            // The wrapper tests the type, so a hook registered for a specific view model type runs
            // only on matching instances. Hooks are stored in registration order.
            _creationHooks.Add(viewModel =>
            {
                if (viewModel is T typedViewModel)
                {
                    action(typedViewModel);
                }
            });
        }

        private void SetupViewModel(IMediaFrameViewModel viewModel)
        {
            // Hooks run in registration order. An exception from one hook propagates out of
            // creation and skips every later hook.
            _creationHooks.ForEach(action => action(viewModel));
        }
    }
}
