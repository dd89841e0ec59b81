using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Regions;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Events.EventArgs;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Properties;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// All mutations of the registered view list and region state run through DispatchToUI, so
    /// callers on other threads block until the UI thread has done the work.
    /// </summary>
    public class LayoutManager : NotifyPropertyChangedBase, ILayoutManager
    {
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly IFenterixContainer _container;
        private readonly IHelpManager _helpManager;
        private readonly IViewRegistry _viewRegistry;
        private readonly IRegionMappingManager _regionMappingManager;
        private LayoutableView _currentWorkspace;

        public LayoutManager(
            IFenterixEventAggregator eventAggregator,
            IFenterixContainer container,
            IHelpManager helpManager,
            IViewRegistry viewRegistry,
            IRegionMappingManager regionMappingManager)
        {
            _eventAggregator = eventAggregator;
            _container = container;
            _helpManager = helpManager;
            _viewRegistry = viewRegistry;
            _regionMappingManager = regionMappingManager;
        }

        /// <summary>
        /// Setting this property publishes PreviewWorkspaceChangedEvent with the old workspace,
        /// then PropertyChanged and WorkspaceChangedEvent with the new one; setting the same
        /// reference publishes nothing.
        /// </summary>
        public LayoutableView CurrentWorkspace
        {
            get
            {
                return _currentWorkspace;
            }
            private set
            {
                if (_currentWorkspace == value)
                {
                    return;
                }

                // The preview event is raised before the field changes so handlers can still read
                // the outgoing workspace through CurrentWorkspace.
                this._eventAggregator.GetEvent<LayoutEvents.PreviewWorkspaceChangedEvent>().Publish(_currentWorkspace);

                this._currentWorkspace = value;

                this.RaisePropertyChanged(() => this.CurrentWorkspace);

                this._eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Publish(value);
            }
        }

        /// <summary>
        /// The registry itself is the list, so adding or removing here changes the shared registry
        /// that GetRegisteredViews also hands out.
        /// </summary>
        private IList<LayoutableView> RegisteredViews
        {
            get
            {
                return _viewRegistry;
            }
        }

        /// <summary>
        /// Creates a <see cref="LayoutableView"/> based on the type specified.  The view and viewmodel interface types must 
        /// exist and must have concrete implementations.  The view model will be injected into the view and the model will be
        /// injected into the view model.
        /// </summary>
        /// <typeparam name="TModel">The type of the model.</typeparam>
        /// <param name="category">Contcont Category for this view</param>
        /// <param name="model">The model.</param>
        /// <param name="description">User visible description of the cretaed view/contrtol</param>
        /// <returns>A LayoutableView</returns>
        public LayoutableView CreateLayoutableView<TModel>(ContextCategory category, TModel model, string description = null) where TModel : class
        {
            // The non-public instance methods named DoCreateLayoutableView are filtered to the one
            // with three generic parameters, so the two-parameter overload is not picked.
            MethodInfo method = this.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Single(m => m.Name == "DoCreateLayoutableView" && m.GetGenericArguments().Length == 3);

            // The runtime type of the model drives the name lookup, not TModel, so model must not
            // be null here or GetType throws a NullReferenceException.
            Type modelType = model.GetType();

            // Names are derived by replacing every "Model" in the runtime type name, so a model
            // type named CustomerModel maps to ICustomerView and ICustomerViewModel; a name with
            // "Model" twice, such as ModelListModel, has both occurrences replaced.
            string viewTypeShortName = "I" + modelType.Name.Replace("Model", "View");
            string viewModelTypeShortName = "I" + modelType.Name.Replace("Model", "ViewModel");

            // Dynamic assemblies are skipped because GetExportedTypes throws NotSupportedException
            // on them; every other loaded assembly is scanned on each call, so the cost grows with
            // the number of loaded assemblies.
            Type[] allTypes = AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.IsDynamic ? new Type[0] : assembly.GetExportedTypes()).ToArray();

            IEnumerable<Type> viewTypes = allTypes.Where(type => type.Name == viewTypeShortName);
            IEnumerable<Type> viewModelTypes = allTypes.Where(type => type.Name == viewModelTypeShortName);

            // Single throws when no exported type has the derived name or when two assemblies
            // export types with the same short name, so names must be unique across all loaded
            // assemblies, not just within a namespace.
            Type viewType = viewTypes.Single();
            Type viewModelType = viewModelTypes.Single();

            // The generic arguments are the found interface types plus TModel, so the
            // three-parameter DoCreateLayoutableView overload is the one this binds to; its
            // constraints are checked here and a mismatch throws ArgumentException.
            MethodInfo gen = method.MakeGenericMethod(viewType, viewModelType, typeof(TModel));

            // Invoke is wrapped in DispatchToUI so the container resolves views on the UI thread;
            // any exception from creation arrives wrapped in a TargetInvocationException.
            return (LayoutableView)this.DispatchToUI(() => gen.Invoke(this, new object[] { category, model, description }));
        }

        /// <summary>
        /// Creates a <see cref="LayoutableView"/> based on the type specified.  Both types must exist and must have concrete implementations.
        /// The view model will be injected into the view. No model is associated in this case.
        /// </summary>
        /// <typeparam name="TView">The view type needed.  The type parameter should be an interface with a single concrete implementation.</typeparam>
        /// <typeparam name="TViewModel">The viewmodel type required.  The tpe parameter should be an interface with a single concrete implementation.</typeparam>
        /// <param name="category">Contcont Category for this view</param>
        /// <param name="description">User visible description of the cretaed view/contrtol</param>
        /// <returns>A LayoutableView object</returns>
        public LayoutableView CreateLayoutableView<TView, TViewModel>(ContextCategory category, string description = null)
            where TView : class, IView<TViewModel>
            where TViewModel : class
        {
            return this.DispatchToUI(() => this.DoCreateLayoutableView<TView, TViewModel>(category, description));
        }

        /// <summary>
        /// Creates a <see cref="LayoutableView"/> based on the type specified.  The view and viewmodel interface types must 
        /// exist and must have concrete implementations.  The view model will be injected into the view and the model will be
        /// injected into the view model.
        /// </summary>
        /// <typeparam name="TView">The type of the view.</typeparam>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <typeparam name="TModel">The type of the model.</typeparam>
        /// <param name="category">The category.</param>
        /// <param name="model">The model.</param>
        /// <param name="description">User visible description of the cretaed view/contrtol</param>
        /// <returns>A LayoutableView</returns>
        public LayoutableView CreateLayoutableView<TView, TViewModel, TModel>(ContextCategory category, TModel model, string description = null)
            where TView : class, IView<TViewModel>
            where TViewModel : class, IViewModel<TModel>
            where TModel : class
        {
            return this.DispatchToUI(() => this.DoCreateLayoutableView<TView, TViewModel, TModel>(category, model, description));
        }

        /// <summary>
        /// Registers a view with the LayoutManager.  This allows the LayoutManager to track the view and act on
        /// it accordingly. The LayoutManager will perform region activation on the view coorelating to the View/ViewModel/Model 
        /// combination and will raise a ViewRegisteredEvent. 
        /// </summary>
        /// <param name="layoutableView">A <see cref="LayoutableView"/> that was created by the LayoutManager.</param>
        public void RegisterView(LayoutableView layoutableView)
        {
            // Both the wrapper and its View are required because the View is what gets added to
            // and activated in the region.
            Assertion.NotNull(layoutableView, () => layoutableView);
            Assertion.NotNull(layoutableView.View, () => layoutableView.View);

            this.DispatchToUI(() =>
                                  {
                                      if (_regionMappingManager.GetRegionMappings() == null)
                                      {
                                          throw new FenterixElementNotFoundException(VelnoLin.Tools.Properties.ExceptionResources.CategoryMappingListNotSet);
                                      }

                                      IRegionMapping regionMapping;

                                      if (!_regionMappingManager.GetRegionMappings().TryGetValue(layoutableView.Category, out regionMapping))
                                      {
                                          throw new FenterixElementNotFoundException(string.Format(VelnoLin.Tools.Properties.ExceptionResources.NoMappingForCategory, layoutableView.Category));
                                      }

                                      // OnRegistered is called on every RegisterView call,
                                      // including when the view is already registered and is only
                                      // activated again.
                                      ObjectExtensions.InvokeIfTypeIs<IRegistrationAware>(layoutableView.View, aware => aware.OnRegistered());

                                      // A view counts as already registered when either its Id or
                                      // its View instance is found, so a new wrapper around an
                                      // already registered View is not added twice.
                                      LayoutableView registeredView = this.GetRegisteredViewByIdOrObject(layoutableView);
                                      IRegion region = _regionMappingManager.GetRegion(layoutableView.Category);
                                      if (region == null)
                                      {
                                           throw new FenterixElementNotFoundException(string.Format(VelnoLin.Tools.Properties.ExceptionResources.NoRegionForCategory, layoutableView.Category));
                                      }
                                      // The region key is the Id as a string; UnregisterView looks
                                      // the view up by the same key, so the two must stay in step.
                                      if (registeredView == null)
                                      {
                                          this.RegisteredViews.Add(layoutableView);

                                          region.Add(layoutableView.View, layoutableView.Id.ToString());
                                      }

                                      // Activation runs for new and already registered views
                                      // alike, so every call makes the view active, may switch the
                                      // workspace and publishes ViewRegisteredEvent.
                                      this.ActivateView(region, layoutableView);
                                  });
        }

        /// <summary>
        /// Trieds to registers a view with the LayoutManager.  This allows the LayoutManager to track the view and act on
        /// it accordingly. If the view is already registered it is only activated again, otherwise it is registered.
        /// Anyway it will raise ViewRegisteredEvent when the try is performed.
        /// </summary>
        /// <param name="layoutableView">A <see cref="LayoutableView"/> that was created by the LayoutManager.</param>
        public void TryRegisterView(LayoutableView layoutableView)
        {
            Assertion.NotNull(layoutableView, () => layoutableView);

            this.DispatchToUI(() =>
            {
                // An existing registration skips the mapping checks and OnRegistered that
                // RegisterView performs and goes straight to activation.
                LayoutableView registeredView = this.GetRegisteredViewByIdOrObject(layoutableView);
                // if registering the same viewmodel again, do not register but only raise the RegisteredEvent
                if (registeredView != null)
                {
                    // Unlike RegisterView, a missing region is not checked here, so a null region
                    // reaches ActivateView and fails there with a NullReferenceException.
                    IRegion region = _regionMappingManager.GetRegion(layoutableView.Category);
                    this.ActivateView(region, layoutableView);
                    return;
                }

                // RegisterView dispatches again, which runs inline because this code is already on
                // the UI thread.
                this.RegisterView(layoutableView);
            });
        }

        /// <summary>
        /// Unregisters a view previously registered with the LayoutMangaer.  This will remove it from the region specified
        /// as corresponding to the View/ViewModel/Model combination, remove the view from the managers internal tracking list,
        /// and broadcast a ViewUnregisteredEvent.
        /// </summary>
        /// <param name="layoutableView">A <see cref="LayoutableView"/> previously registered with the LayoutManager.</param>
        public void UnregisterView(LayoutableView layoutableView)
        {
            Assertion.NotNull(layoutableView, () => layoutableView);

            this.DispatchToUI(() =>
            {
                if (_regionMappingManager.GetRegionMappings() == null)
                {
                    throw new FenterixMissingDataException(VelnoLin.Tools.Properties.ExceptionResources.CategoryMappingListNotSet);
                }

                IRegionMapping regionMapping;

                if (!_regionMappingManager.GetRegionMappings().TryGetValue(layoutableView.Category, out regionMapping))
                {
                    throw new FenterixElementNotFoundException(string.Format(ExceptionResources.NoMappingForCategory, layoutableView.Category));
                }

                // The lookup may match by View instance rather than Id, so the region key and
                // category used below come from the registered entry, not from the argument.
                LayoutableView registeredView = this.GetRegisteredViewByIdOrObject(layoutableView);
                if (registeredView == null)
                {
                    throw new FenterixElementNotFoundException(string.Format(VelnoLin.Tools.Properties.ExceptionResources.ViewWithIdNotFound, layoutableView.Id));
                }

                IRegion region = _regionMappingManager.GetRegion(registeredView.Category);

                // OnUnregistered always receives true here, so unregistering a single view always
                // asks it to save its configuration.
                if (registeredView.View is IRegistrationAware)
                {
                    ((IRegistrationAware)layoutableView.View).OnUnregistered(true);
                }

                // A missing region or a view already removed from it is tolerated; the view is
                // still dropped from the registry and the event still fires.
                if (region != null)
                {
                    object iViewObject = region.GetView(registeredView.Id.ToString());

                    if (iViewObject != null)
                    {
                        region.Remove(iViewObject);
                    }
                }

                this.RegisteredViews.Remove(registeredView);
                this._regionMappingManager.UpdateIInterOpViews(layoutableView, true);
                this._eventAggregator.GetEvent<LayoutEvents.ViewUnregisteredEvent>().Publish(registeredView);

                // Unregistering the current workspace replaces it with an empty one.
                if (registeredView.View == CurrentWorkspace?.View)
                {
                    CurrentWorkspace = EmptyWorkspace.Create();
                }
            });
        }

        /// <summary>
        /// Shows a view previously registered with the LayoutManager on the corresponding region.  This will activate the view
        /// in case it is not active yet.
        /// </summary>
        /// <param name="layoutableView">A <see cref="LayoutableView"/> previously registered with the LayoutManager.</param>
        public void ShowView(LayoutableView layoutableView)
        {
            Assertion.NotNull(layoutableView, () => layoutableView);

            this.DispatchToUI(() =>
            {
                if (
                    _regionMappingManager.GetRegionMappings() == null)
                {
                    throw new FenterixElementNotFoundException(VelnoLin.Tools.Properties.ExceptionResources.CategoryMappingListNotSet);
                }

                IRegionMapping regionMapping;

                if (
                    _regionMappingManager.GetRegionMappings().TryGetValue(layoutableView.Category, out regionMapping))
                {
                    LayoutableView registeredView = this.GetRegisteredViewByIdOrObject(layoutableView);
                    if (registeredView == null)
                    {
                        throw new FenterixElementNotFoundException(string.Format(VelnoLin.Tools.Properties.ExceptionResources.ViewWithIdNotFound, layoutableView.Id));
                    }

                    IRegion region = _regionMappingManager.GetRegion(registeredView.Category);
                    // A registered view that is no longer in its region is silently ignored,
                    // without activation or the show event.
                    if (!region.Views.Contains(registeredView.View))
                    {
                        return;
                    }

                    // Activate and the interop update run only on the first show, so repeated
                    // ShowView calls do not repeat them, but the dockable show event is published
                    // every time.
                    if (!region.ActiveViews.Contains(registeredView.View))
                    {
                        region.Activate(registeredView.View);

                        this._regionMappingManager.UpdateIInterOpViews(layoutableView, false);
                    }

                    var dockableView = registeredView.View as IDockAbleViewCharacteristics;

                    if (dockableView != null)
                    {
                        if (this._eventAggregator != null)
                        {
                            this._eventAggregator.GetEvent<ShowDockAbleViewEvent>().Publish(dockableView);
                        }
                    }
                }
                else
                {
                    throw new FenterixElementNotFoundException(string.Format(ExceptionResources.NoMappingForCategory, layoutableView.Category));
                }
            });
        }

        /// <summary>
        /// Hides a view previously registered with the LayoutManager removing it from display.
        /// </summary>
        /// <param name="layoutableView">A <see cref="LayoutableView"/> previously registered with the LayoutManager.</param>
        public void HideView(LayoutableView layoutableView)
        {
            Assertion.NotNull(layoutableView, () => layoutableView);

            this.DispatchToUI(() =>
            {
                if (
                    _regionMappingManager.GetRegionMappings() == null)
                {
                    throw new FenterixElementNotFoundException(VelnoLin.Tools.Properties.ExceptionResources.CategoryMappingListNotSet);
                }

                IRegionMapping regionMapping;

                if (
                    _regionMappingManager.GetRegionMappings().TryGetValue(layoutableView.Category, out regionMapping))
                {
                    LayoutableView registeredView = this.GetRegisteredViewByIdOrObject(layoutableView);
                    if (registeredView == null)
                    {
                        throw new FenterixElementNotFoundException(string.Format(VelnoLin.Tools.Properties.ExceptionResources.ViewWithIdNotFound, layoutableView.Id));
                    }

                    // Hiding only updates the interop state and publishes the dockable hide event;
                    // the view stays in the region and in the registry.
                    this._regionMappingManager.UpdateIInterOpViews(layoutableView, true);

                    var dockableView = registeredView.View as IDockAbleViewCharacteristics;

                    if (dockableView != null)
                    {
                        if (this._eventAggregator != null)
                        {
                            this._eventAggregator.GetEvent<HideDockAbleViewEvent>().Publish(dockableView);
                        }
                    }
                }
                else
                {
                    throw new FenterixElementNotFoundException(string.Format(VelnoLin.Tools.Properties.ExceptionResources.NoMappingForCategory, layoutableView.Category));
                }
            });
        }

        /// <summary>
        /// Tries to unregister a view that was previously registered with the LayoutManager
        /// </summary>
        /// <param name="layoutableView">A <see cref="LayoutableView"/> that was created by the LayoutManager.</param>
        public void TryUnregisterView(LayoutableView layoutableView)
        {
            Assertion.NotNull(layoutableView, () => layoutableView);

            this.DispatchToUI(() =>
            {
                DependencyObject focusableElement = layoutableView.View as DependencyObject;

                // If keyboard's focus element is within this unregistered layoutable view, move focus outside it.
                if (focusableElement != null && Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.Focus();

                    UIElement focusedElement = Keyboard.FocusedElement as UIElement;
                    FrameworkElement viewElement = focusableElement as FrameworkElement;

                    // When the view is not a FrameworkElement its focus cannot be checked, so
                    // focus is cleared whenever any UIElement holds it.
                    if (focusedElement != null && (viewElement == null || viewElement.IsKeyboardFocusWithin))
                    {
                        DependencyObject focusScope = FocusManager.GetFocusScope(focusedElement);

                        if (focusScope != null)
                        {
                            FocusManager.SetFocusedElement(focusScope, null);
                        }

                        Keyboard.ClearFocus();
                    }
                }

                LayoutableView registeredView = this.GetRegisteredViewByIdOrObject(layoutableView);

                //LayoutableView that was not known before ? return
                if (registeredView == null)
                {
                    return;
                }

                // Else unregister it from the layoutmanager.
                this.UnregisterView(registeredView);
            });
        }

        /// <summary>
        /// Registers a child view with the LayoutManager relative to a previously registered parent view.  This allows the LayoutManager to track the child
        /// view.  A child view that is already registered is ignored.  The child view will be broadcast in a UiControlViewRegisteredEvent to allow
        /// interested parties to act upon it.
        /// </summary>
        /// <param name="childView">A <see cref="LayoutableChildView"/> that was created by the LayoutManager.</param>
        public void RegisterChildView(LayoutableChildView childView)
        {
            Assertion.NotNull(childView, () => childView);
            Assertion.NotNull(childView.Parent, () => childView.Parent);

            this.DispatchToUI(() =>
            {
                // Duplicates are detected only by Id here, not by View instance as for top-level
                // views.
                if (this.GetRegisteredViewById(childView.Id) != null)
                {
                    return;
                }

                // The parent must already be registered, so children have to be registered after
                // their parent.
                if (this.GetRegisteredViewByIdOrObject(childView.Parent) == null)
                {
                    throw new FenterixInvalidArgumentException(VelnoLin.Tools.Properties.ExceptionResources.ParentViewNotRegistered);
                }

                this.RegisteredViews?.Add(childView);
                this._eventAggregator.GetEvent<LayoutEvents.UiControlViewRegisteredEvent>().Publish(childView);
            });
        }

        /// <summary>
        /// Unregisters a child view with the LayoutManager. This will remove the view from the LayoutManager and raise a UiControlViewUnregisteredEvent
        /// that will allow interested parties to act upon it.
        /// </summary>
        /// <param name="childView">A <see cref="LayoutableChildView"/> that was created by the LayoutManager.</param>
        public void UnregisterChildView(LayoutableChildView childView)
        {
            Assertion.NotNull(childView, () => childView);
            Assertion.NotNull(childView.Parent, () => childView.Parent);

            this.DispatchToUI(() =>
            {
                LayoutableView registeredView = this.GetRegisteredViewByIdOrObject(childView);
                if (registeredView == null)
                {
                    throw new FenterixElementNotFoundException(string.Format(VelnoLin.Tools.Properties.ExceptionResources.ViewWithIdNotFound, childView.Id));
                }

                // Only child entries may be removed this way; a top-level view with the same Id is
                // rejected instead of being removed.
                var uiControlView = registeredView as LayoutableChildView;

                if (uiControlView == null)
                {
                    throw new FenterixInvalidArgumentException(string.Format(VelnoLin.Tools.Properties.ExceptionResources.ViewToBeUnregisteredNotChildView, childView.Id));
                }

                this.RegisteredViews.Remove(uiControlView);

                this._eventAggregator.GetEvent<LayoutEvents.UiControlViewUnregisteredEvent>().Publish(uiControlView);
            });
        }

        /// <summary>
        /// Gets all of the views that were registered with the LayoutManager.
        /// </summary>
        /// <returns>A list of oll Viewa registered with the LayoutManager.</returns>
        public IList<LayoutableView> GetRegisteredViews()
        {
            // The live registry list is returned without copying or dispatching, so callers see
            // later changes and should use it only on the UI thread.
            return this.RegisteredViews;
        }

        /// <summary>
        /// Gets all child views registered relative to the parent specified.
        /// </summary>
        /// <param name="parent">The <see cref="LayoutableView"/> whose children are to be fetched.</param>
        /// <returns>A list of oll Viewa registered with the LayoutManager.</returns>
        public IList<LayoutableChildView> GetRegisteredViewsByParent(LayoutableView parent)
        {
            Assertion.NotNull(parent, () => parent);
            // The parent is matched by reference, so a different wrapper with the same Id as the
            // parent finds no children.
            return this.DispatchToUI(() =>
                                  this.RegisteredViews
                                      .OfType<LayoutableChildView>()
                                      .Where(childView => childView.Parent == parent)
                                      .ToList());
        }

        /// <summary>
        /// Gets all of the views registered with the LayoutManager of the specified category
        /// </summary>
        /// <param name="category">The <see cref="ContextCategory"/> used to filter the view list by.</param>
        /// <returns>A list of all Views registered with the LayoutManager of the type specified.</returns>
        public IList<LayoutableView> GetRegisteredViewsByCategory(ContextCategory category)
        {
            return this.DispatchToUI(() => this.RegisteredViews.Where(view => view.Category == category).ToList());
        }

        /// <summary>
        /// Gets the view with the specified <see cref="Guid"/> as its id.
        /// </summary>
        /// <param name="id">A valid <see cref="Guid"/>.</param>
        /// <returns>The <see cref="LayoutableView"/> with the matching <see cref="Guid"/> or null.</returns>
        public LayoutableView GetRegisteredViewById(Guid id)
        {
            return this.DispatchToUI(() => this.RegisteredViews.FirstOrDefault(registeredView => registeredView.Id == id));
        }

        /// <summary>
        /// Gets the registered layotable view by object.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns>LayoutableView.</returns>
        public LayoutableView GetRegisteredViewByObject(object view)
        {
            return this.DispatchToUI(() => this.RegisteredViews.FirstOrDefault(registeredView => registeredView.View == view));
        }

        /// <summary>
        /// Gets the view with the passed LayoutableView id. If the id is not present, the view itself is compared.
        /// </summary>
        /// <param name="layoutableView">The layoutable view to look for.</param>
        /// <returns>The registered LayoutableView or null.</returns>
        public LayoutableView GetRegisteredViewByIdOrObject(LayoutableView layoutableView)
        {
            // Id is checked first; the View instance is compared only when no entry has that Id.
            return this.DispatchToUI(() =>
                    GetRegisteredViewById(layoutableView.Id) ??
                        GetRegisteredViewByObject(layoutableView.View));
        }

        /// <summary>
        /// Notifies all registered views(controls) in the manager that they are unregistered
        /// </summary>
        /// <param name="saveConfiguration">True to save configurationand false for not</param>
        public void UnregisterAllViews(bool saveConfiguration)
        {
            // This only notifies views; nothing is removed from the registry or from regions, and
            // no events are published.
            var controls = RegisteredViews;
            foreach (var control in controls.Select(layoutableView => layoutableView.View).OfType<IRegistrationAware>())
            {
                control.OnUnregistered(saveConfiguration);
            }
        }

        private void ActivateView(IRegion region, LayoutableView layoutableView)
        {
            (region).Activate(layoutableView.View);
            // The workspace switch and ViewRegisteredEvent happen after the region activation, so
            // handlers see the view already active.
            _regionMappingManager.UpdateIInterOpViews(layoutableView, false);

            if (region == _regionMappingManager.GetRegion(ContextCategory.Workspace))
            {
                this.CurrentWorkspace = layoutableView;
            }

            this._eventAggregator.GetEvent<LayoutEvents.ViewRegisteredEvent>().Publish(layoutableView);
        }

        private void DispatchToUI(Action toDo)
        {
            // Without an Application the action is dropped after breaking into an attached
            // debugger, so calls made outside a running WPF app do nothing.
            if (Application.Current == null)
            {
                Debugger.Break();
                return;
            }

            // If this dispatcher object is not associated with this thread, run it through 
            // the appropriate dispatcher
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(toDo);
            } // Otherwise invoke it
            else
            {
                toDo();
            }
        }

        /// <summary>
        /// Unlike the void overload, this one does not check Application.Current and throws a
        /// NullReferenceException when no Application exists.
        /// </summary>
        private T DispatchToUI<T>(Func<T> toDo)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                return toDo();
            }

            return Application.Current.Dispatcher.Invoke(toDo);
        }


        /// <summary>
        /// Does the create layoutable view.
        /// </summary>
        /// <typeparam name="TView">The type of the t view.</typeparam>
        /// <typeparam name="TViewModel">The type of the t view model.</typeparam>
        /// <typeparam name="TModel">The type of the model.</typeparam>
        /// <param name="category">The category.</param>
        /// <param name="model">The model.</param>
        /// <param name="description">User visible description of the cretaed view/contrtol</param>
        /// <returns>LayoutableView.</returns>
        private LayoutableView DoCreateLayoutableView<TView, TViewModel, TModel>(ContextCategory category, TModel model, string description = null)
            where TView : class, IView<TViewModel>
            where TViewModel : class, IViewModel<TModel>
            where TModel : class
        {
            // The view model is resolved and given its model only after the view holds it, so the
            // view sees the view model before its Model is set.
            TViewModel viewModel = this._container.Resolve<TViewModel>();
            TView view = this._container.Resolve<TView>();
            view.ViewModel = viewModel;
            viewModel.Model = model;

            // The created view is not registered; callers must pass it to RegisterView to place it
            // in a region.
            return new LayoutableView(view, category, this._helpManager, description);
        }

        private LayoutableView DoCreateLayoutableView<TView, TViewModel>(ContextCategory category, string description = null)
            where TView : class, IView<TViewModel>
            where TViewModel : class
        {
            TViewModel viewModel = this._container.Resolve<TViewModel>();
            TView view = this._container.Resolve<TView>();
            view.ViewModel = viewModel;

            return new LayoutableView(view, category, this._helpManager, description);
        }
    }
}
