/*
 * ToolbarView is a dockable WPF view whose DataContext holds its toolbar view model. It keeps the
 * injected categorized configuration and user manager and exposes them through its public and
 * overridden properties. In its constructor it subscribes to the workspace-change preview event,
 * so that before a workspace switch a visible toolbar saves its layout through the base view's
 * SaveLayout.
 */
namespace VelnoLin.Shell.Widgets
{
    using System;
    using System.Windows;
    using VelnoLin.Business.Model.Contracts.Configuration;
    using VelnoLin.Presentation.Controls;
    using VelnoLin.Tools.Extensions.Events;
    using VelnoLin.Shell.Contracts.Layout;
    using static VelnoLin.Shell.Contracts.Layout.LayoutEvents;
    using VelnoLin.Shell.Layout;
    using VelnoLin.Shell.Widgets.Contracts;
    using VelnoLin.Business.UserManagement.Contracts;
    using VelnoLin.Presentation.Common.Contracts;
    using Business.Model.Contracts.Configuration;
    using VelnoLin.Tools.Extensions.Events.Contracts;

    ///<summary>
    ///The dock 'widget' that contains items with categories.
    ///Removable and dockable to all corners of a view.
    ///</summary>
    [TemplatePart(Name = "PART_Accordion", Type = typeof(Accordion))]
    [ViewSortHint("0")]
    public class ToolbarView : DockAbleView, IToolbarView, IView<IToolbarViewModel>
    {
        #region Dependency injection
        /// <summary>
        /// The same instance is returned by both FenterixCategorizedConfiguration and the protected
        /// CategorizedConfiguration override.
        /// </summary>
        private IFenterixCategorizedConfiguration _categorizedConfiguration;
        private IUserManager _userManager;
        #endregion

        static ToolbarView()
        {
            // WPF then looks up the default template keyed by ToolbarView rather than by a base
            // type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolbarView), new FrameworkPropertyMetadata(typeof(ToolbarView)));
        }

        public ToolbarView(IFenterixEventAggregator eventAggregator, IFenterixCategorizedConfiguration categorizedConfiguration, IUserManager userManager)
        {
            _categorizedConfiguration = categorizedConfiguration;
            _userManager = userManager;

            // The UIThread option runs the handler on the UI thread, where the DataContext
            // dependency property may be read; the handler reads ViewModel.Model, so a view model
            // must be assigned before the first event arrives.
            eventAggregator.GetEvent<PreviewWorkspaceChangedEvent>()
                .Subscribe(SaveLayoutBeforeViewChanges, FenterixThreadOption.UIThread);
        }

        #region DockableWindow overrides
        /// <summary>
        /// Gets or sets the current view model.
        /// </summary>
        public new IToolbarViewModel ViewModel
        {
            get
            {
                // A null DataContext yields null, while a DataContext of another type makes the
                // cast throw InvalidCastException.
                return (IToolbarViewModel)DataContext;
            }

            set
            {
                // The view model is stored only as the DataContext; this `new` property hides the
                // base ViewModel rather than overriding it.
                DataContext = value;
            }
        }

        ///<inheritdoc/>
        public override bool RemainVisibleInFullscreenMode
        {
            get
            {
                // The toolbar stays shown when fullscreen mode is active.
                return true;
            }
        }

        ///<inheritdoc/>
        public override string ViewTitle
        {
            get
            {
                // The title is read on each access from the model's Name, so ViewModel and its
                // Model must both be set.
                return ViewModel.Model.Name;
            }
        }

        ///<inheritdoc/>
        public override Uri PreviewUri
        {
            // Any read of this property throws.
            get { throw new NotSupportedException("PreviewUri is not supported"); }
        }

        ///<inheritdoc/>
        public IFenterixCategorizedConfiguration FenterixCategorizedConfiguration
        {
            get { return _categorizedConfiguration; }
        }

        ///<inheritdoc/>
        public IUserManager UserManager
        {
            get { return _userManager; }
        }

        ///<inheritdoc/>
        protected override IFenterixCategorizedConfiguration CategorizedConfiguration
        {
            get { return _categorizedConfiguration; }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Saves the layout/location of the view before the workspace changes,
        /// provided the view is currently visible.
        /// </summary>
        /// <param name="layoutAbleView">The layout able view.</param>
        private void SaveLayoutBeforeViewChanges(LayoutableView layoutAbleView)
        {
            // Whether to save depends on this view's own model visibility, not on the view passed
            // in with the event.
            if (ViewModel.Model.IsVisible)
            {
                SaveLayout();
            }
        }
        #endregion
    }
}
