using System;
using System.Collections.Generic;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Context;

// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    // ReSharper disable once UnusedTypeParameter
    public interface ILayoutManager
    {
        /// <summary>
        /// Gets reference to the current workspace.
        /// </summary>
        /// <value>The current workspace.</value>
        LayoutableView CurrentWorkspace { get; }

        /// <summary>
        /// Creates the layoutable view using the specified category, model, and description.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="model">The model.</param>
        /// <param name="description">The description.</param>
        /// <returns></returns>
        LayoutableView CreateLayoutableView<TModel>(ContextCategory category, TModel model, string description = null) where TModel : class;

        /// <summary>
        /// Creates the layoutable view using the specified view, view model and model.
        /// </summary>
        /// <typeparam name="TView">The type of the view.</typeparam>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <typeparam name="TModel">The type of the model.</typeparam>
        /// <param name="category">The category.</param>
        /// <param name="model">The model.</param>
        /// <param name="description">The description.</param>
        /// <returns></returns>
        LayoutableView CreateLayoutableView<TView, TViewModel, TModel>(ContextCategory category, TModel model, string description = null)
            where TView : class, IView<TViewModel>
            where TViewModel : class, IViewModel<TModel>
            where TModel : class;

        /// <summary>
        /// Creates the layoutable view using the specified view and view model.
        /// </summary>
        /// <typeparam name="TView">The type of the view.</typeparam>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <param name="category">The category.</param>
        /// <param name="description">The description.</param>
        /// <returns></returns>
        LayoutableView CreateLayoutableView<TView, TViewModel>(ContextCategory category, string description = null)
            where TView : class, IView<TViewModel>
            where TViewModel : class;

        /// <summary>
        /// Registers the view; the Try variant is for callers that cannot be sure the view is not
        /// yet registered.
        /// </summary>
        void RegisterView(LayoutableView layoutableView);

        /// <summary>
        /// Tolerant form of RegisterView for views that may already be registered.
        /// </summary>
        void TryRegisterView(LayoutableView layoutableView);

        /// <summary>
        /// Counterpart of RegisterView; TryUnregisterView is the tolerant form.
        /// </summary>
        void UnregisterView(LayoutableView layoutableView);

        /// <summary>
        /// Shows a view; pair with HideView.
        /// </summary>
        void ShowView(LayoutableView view);

        /// <summary>
        /// Hides the view while keeping its registration.
        /// </summary>
        void HideView(LayoutableView view);

        /// <summary>
        /// Unregisters a given layoutable view.
        /// </summary>
        /// <param name="layoutableView">The layoutable view.</param>
        void TryUnregisterView(LayoutableView layoutableView);

        /// <summary>
        /// Registers a child view.
        /// </summary>
        /// <param name="childView">The child view.</param>
        void RegisterChildView(LayoutableChildView childView);

        /// <summary>
        /// Unregisters a child view.
        /// </summary>
        /// <param name="childView">The child view.</param>
        void UnregisterChildView(LayoutableChildView childView);

        /// <summary>
        /// Gets the registered layoutable views.
        /// </summary>
        /// <returns></returns>
        IList<LayoutableView> GetRegisteredViews();

        /// <summary>
        /// Gets the registered layoutable views for a specific parent
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        IList<LayoutableChildView> GetRegisteredViewsByParent(LayoutableView parent);

        /// <summary>
        /// Gets all registered views with a category.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns>Registered views.</returns>
        IList<LayoutableView> GetRegisteredViewsByCategory(ContextCategory category);

        /// <summary>
        /// Gets the registered layoutable view by ID.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        LayoutableView GetRegisteredViewById(Guid id);

        /// <summary>
        /// Finds the registration by the view object itself rather than by id.
        /// </summary>
        LayoutableView GetRegisteredViewByObject(object view);

        /// <summary>
        /// Looks up by the id of the given view first, or else by its object.
        /// </summary>
        LayoutableView GetRegisteredViewByIdOrObject(LayoutableView layoutableView);

        /// <summary>
        /// The flag is passed on so views can decide whether to save their configuration, as in
        /// OnUnregistered.
        /// </summary>
        void UnregisterAllViews(bool saveConfiguration);
    }
}
