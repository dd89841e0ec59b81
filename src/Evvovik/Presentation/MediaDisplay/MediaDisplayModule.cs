/*
 * Wires the light desk into the host container in three steps. First it registers services and
 * layout templates. Then it registers the toolbar widgets. Finally it registers the workspace key
 * and the workspace prototype. The only state carried between phases is the toolbar start-up
 * action: it is captured when the toolbar is registered in OnInitialization and run as the very
 * last step of OnStartUp. Start-up resolves a series of registrars and hands each the same
 * workspace key together with names, icons and tooltips from the module resources. All of them
 * except the icon registrar are torn down right after use.
 */
namespace Evvovik.Presentation.MediaDisplay
{
    using System;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
    using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
    using VelnoLin.Shell.Widgets;
    using VelnoLin.Shell.Widgets.Contracts;
    using VelnoLin.Shell.Widgets.Extensions;
    using VelnoLin.Shell.Widgets.Widget;
    using VelnoLin.Tools.Extensions.Container;
    using VelnoLin.Tools.Extensions.Container.Contracts;
    using VelnoLin.Tools.Extensions.Modularity;
    using VelnoLin.Tools.Extensions.Modularity.Contracts;
    using Evvovik.Business.MediaDisplay;
    using Evvovik.Business.MediaDisplay.Contracts;
    using Evvovik.Business.MediaDisplay.MediaTemplate;
    using Evvovik.Business.MediaDisplay.Widgets;
    using Evvovik.Presentation.Exposure;
    using Evvovik.Presentation.MediaDisplay.Contracts;
    using Evvovik.Presentation.MediaDisplay.Widgets;
    using Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget;
    using Evvovik.Presentation.MediaDisplay.Widgets.OpenMediaWidget;
    using Evvovik.Sidexis.Business.Common.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
    using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
    using Evvovik.Sidexis.Presentation.Common.Widget;

    /// <summary>
    /// Module entry point for the light-desk workspace. The host calls the three phases in order:
    /// pre-initialization registers services, initialization registers widgets and the toolbar,
    /// start-up resolves registrars and publishes the workspace.
    /// </summary>
    [FenterixModule(ModuleName = "Presentation.MediaDisplay")]
    public class MediaDisplayModule : FenterixModuleBase
    {
        // The icon of a tool whose resources name none.
        private const string BlankIcon = "pack://application:,,,/Fenterix;component/src/VelnoLin/Resources/Properties/Images/Blank.png";
        /// <summary>
        /// Pack URI of the module's resource dictionary, built once per module instance when the
        /// field is initialised.
        /// </summary>
        private readonly Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.Presentation.MediaDisplayModule;component/Resources/ModuleResourceDictionary.xaml");
        /// <summary>
        /// Assigned in OnInitialization from the RegisterToolbar result and read only in OnStartUp;
        /// it stays null if OnStartUp runs on an instance whose OnInitialization did not run.
        /// </summary>
        private Action<IFenterixContainer> _startupLightDeskToolBar;

        /// <summary>
        /// Exposes the dictionary URI to the host; every get returns the same Uri object held in
        /// the readonly field.
        /// </summary>
        public override Uri ModuleResourceDictionaryUri
        {
            get
            {
                return _moduleResourceUri;
            }
        }
        
        /// <summary>
        /// Registers services and layout templates before any widget is registered, so later phases
        /// can resolve them.
        /// </summary>
        public override void OnPreInitialization(IFenterixContainer container)
        {
            // Each interface here is mapped to its concrete class with an unnamed registration,
            // unlike the adapter below, which is reachable only by its name.
            container.Register<IMediaDisplayer, MediaDisplayer>();
            // Named registration, so this adapter is picked by name rather than as the default for
            // the interface.
            container.Register<ILayoutableFrameAdapter, LightdeskLayoutableFrameAdapter>("LightdeskLayoutableFrameAdapter");
            container.Register<ILightDeskWorkspaceView, LightDeskWorkspaceView>();
            container.Register<ILightDeskWorkspaceViewModel, LightDeskWorkspaceViewModel>();
            // These two view models are registered by their own class with no interface, so they
            // are resolved by concrete type.
            container.Register<LightDeskMediaFrameViewModel>();
            container.Register<PlaceholderViewModel>();

            // Layout Workspace Services
            container.RegisterSingletonInstance<IMediaFrameHelper, MediaFrameHelper>();

            // Register layouts
            container.Fluent(c => c.RegisterType<ViewsetLayoutTemplate>().SetRole<IViewsetLayoutTemplate>());
            // Stack and zone templates are singletons, so every resolve shares one instance; the
            // viewset template is not, so each resolve gets a new one.
            container.Fluent(c => c.RegisterType<StackLayoutTemplate>().SetRole<IStackLayoutTemplate>().Singleton());
            // ZoneLayoutTemplate is registered twice: here as the singleton for
            // IZoneLayoutTemplate, and in the next step under the ILightDeskLayoutTemplate role.
            container.RegisterSingletonInstance<IZoneLayoutTemplate, ZoneLayoutTemplate>(new FenterixInjectionConstructor(typeof(VelnoLin.Tools.Extensions.Logging.Contracts.ILoggerService), true));
            // This line makes the zone template the type behind the ILightDeskLayoutTemplate role,
            // so changing the light desk's layout template means changing this registration as
            // well as the IZoneLayoutTemplate one above.
            container.Fluent(c => c.RegisterType<ZoneLayoutTemplate>().SetRole<ILightDeskLayoutTemplate>().Singleton());

            // Lightdesk
            container.Fluent(c => c.RegisterType<LightDeskWorkspaceModel>().SetRole<LightDeskWorkspaceModel>().SetRole<ILightDeskWorkspaceModel>().SetRole<ILightDeskWorkspacePublicModel>());
        }

        /// <summary>
        /// Registers the toolbar widgets for the light desk, then the toolbar itself.
        /// </summary>
        public override void OnInitialization(IFenterixContainer container)
        {
            #region Register Widget

            // A toggle widget takes two tooltips, one for the enabled state and one for the
            // disabled state.
            container.RegisterToggleCommandWidget<AutoLayoutCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.Editing, Evvovik.MediaDisplay.Resources.Properties.ModuleResources.Icon_AutoLayoutCommandWidget, null, Evvovik.MediaDisplay.Resources.Properties.Resources.ToolTip_EnableAutoLayoutCommandWidget, Evvovik.MediaDisplay.Resources.Properties.Resources.ToolTip_DisabledAutoLayoutCommandWidget);
            // This widget is registered for both the light desk and the media compare toolbars.
            container.RegisterCommandWidget<ChangeMediaFrameTypeWidget, ChangeMediaFrameTypeWidgetViewFactory>(new[] { ToolbarRegistrationCategory.LightDesk, ToolbarRegistrationCategory.MediaCompare }, WidgetCategories.Generic, Evvovik.Sidexis.Common.Resources.Properties.UIResources.Icon_AxialSliceView, null, Evvovik.MediaDisplay.Resources.Properties.Resources.ToolTip_EnabledChangeMediaFrameTypeWidgetCommandWidget, Evvovik.MediaDisplay.Resources.Properties.Resources.ToolTip_DisabledChangeMediaFrameTypeWidgetCommandWidget);
            // Unlike the LightDesk-only widgets around it, the position guide toggle is registered
            // with ToolbarRegistrationCategory.All.
            container.RegisterToggleCommandWidget<TogglePositionGuideWidget>(ToolbarRegistrationCategory.All, WidgetCategories.Generic, Evvovik.MediaDisplay.Resources.Properties.ModuleResources.Icon_TogglePositionGuideWidget, null, Evvovik.MediaDisplay.Resources.Properties.Resources.ToolTip_EnabledTogglePositionGuideWidget, Evvovik.MediaDisplay.Resources.Properties.Resources.ToolTip_DisabledTogglePositionGuideWidget);
                                                
            // The frame's tools: rotate, reset brightness/contrast, and one toggle for each interaction.
            container.RegisterCommandWidget<RotateQuarterClockwiseCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.FrameManipulation, BlankIcon, null, VelnoLin.Resources.Properties.BasicResources.FrameRotateCommandCW90Tooltip, VelnoLin.Resources.Properties.BasicResources.FrameRotateCommandCW90DisabledTooltip);
            // Both rotation commands share the FrameManipulation category and pass BlankIcon. The
            // counter-clockwise one differs only in type and tooltip resources.
            container.RegisterCommandWidget<RotateQuarterAntiClockwiseCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.FrameManipulation, BlankIcon, null, VelnoLin.Resources.Properties.BasicResources.FrameRotateCommandCCW90Tooltip, VelnoLin.Resources.Properties.BasicResources.FrameRotateCommandCCW90DisabledTooltip);
            // Reset brightness/contrast is a plain command widget, not a toggle. Its icon and
            // tooltips come from the shell widget resources, as do those of the toggles below.
            container.RegisterCommandWidget<ResetBrightnessContrastCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.FrameManipulation, VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ResetBrightnessContrastCommandWidget, null, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledResetBrightnessContrastCommandWidget, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledResetBrightnessContrastCommandWidget);
            // The category argument sorts the toggles. Adjustment and clipping are in
            // FrameManipulation; density, angle, distance and reference measurement are in
            // MeasurementTools; free line and free text are in Editing.
            container.RegisterToggleCommandWidget<ToggleAdjustmentModeCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.FrameManipulation, VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ToggleAdjustmentModeCommandWidget, null, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleAdjustmentModeCommandWidget, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleAdjustmentModeCommandWidget);
            container.RegisterToggleCommandWidget<ToggleClipping3DCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.FrameManipulation, VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ToggleClipping3DCommandWidget, null, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleClipping3DCommandWidget, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleClipping3DCommandWidget);
            container.RegisterToggleCommandWidget<ToggleDensityMeasurementCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.MeasurementTools, VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_DensityMeasurement, null, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleDensityMeasurementCommandWidget, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleDensityMeasurementCommandWidget);
            container.RegisterToggleCommandWidget<ToggleAngleMeasurementCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.MeasurementTools, VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ToggleAngleMeasurementCommandWidget, null, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleAngleMeasurementCommandWidget, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleAngleMeasurementCommandWidget);
            container.RegisterToggleCommandWidget<ToggleDistanceMeasurementCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.MeasurementTools, VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ToggleDistanceMeasurementCommandWidget, null, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleDistanceMeasurementCommandWidget, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleDistanceMeasurementCommandWidget);
            container.RegisterToggleCommandWidget<ToggleFreeLineDrawingCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.Editing, VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ToggleFreeLineDrawingCommandWidget, null, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleFreeLineDrawingCommandWidget, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleFreeLineDrawingCommandWidget);
            // Free text has no icon in the widget icon resources, so it passes BlankIcon like the
            // rotation commands.
            container.RegisterToggleCommandWidget<ToggleFreeTextCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.Editing, BlankIcon, null, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleFreeTextCommandWidget, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleFreeTextCommandWidget);
            container.RegisterToggleCommandWidget<ToggleReferenceMeasurementCommandWidget>(ToolbarRegistrationCategory.LightDesk, WidgetCategories.MeasurementTools, VelnoLin.Shell.Resources.Properties.WidgetIcons.Icon_ToggleReferenceMeasurementCommandWidget, null, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledToggleReferenceMeasurementCommandWidget, VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledToggleReferenceMeasurementCommandWidget);
            // The object browser is registered with a view factory type and a MaxiWidget
            // presentation size instead of an icon and tooltips, and it goes under the All
            // category with Utility.
            container.RegisterWidget<ObjectBrowserWidget, Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.Widget.ObjectBrowserWidgetViewFactory>(
                ToolbarRegistrationCategory.All, 
                WidgetCategories.Utility, 
                WidgetPresentationSize.MaxiWidget);
            container.Register<ViewCachingStrategy>();

            // Registered the same way as the object browser, with its own view factory and
            // MaxiWidget size, but in the Comparing category.
            container.RegisterWidget<OpenMediaWidget, Evvovik.Presentation.MediaDisplay.Widgets.OpenMediaWidget.OpenMediaWidgetViewFactory>(
                ToolbarRegistrationCategory.All, 
                WidgetCategories.Comparing, 
                WidgetPresentationSize.MaxiWidget);
            // The open-media view and view model are registered by concrete type so they can be
            // resolved directly.
            container.Register<OpenMediaWidgetView>();
            container.Register<OpenMediaWidgetViewModel>();
            // The role set here means that resolving IOpenMediaModelAdapter yields
            // OpenMediaModelToWidgetAdapter.
            container.Fluent(configuration => configuration.RegisterType<OpenMediaModelToWidgetAdapter>().SetRole<IOpenMediaModelAdapter>());

            #endregion register widget region

            // The returned action is kept and only invoked at the end of OnStartUp, after the
            // workspace prototype is registered.
            _startupLightDeskToolBar = container.RegisterToolbar<IToolbarView, LightDeskToolbarVisibilityController, LightDeskWidgetCollectPolicy>(Evvovik.MediaDisplay.Resources.Properties.Resources.Title_Toolbar);
            // IToolbarView is mapped to ToolbarView after RegisterToolbar names it as a type
            // argument, but before OnStartUp runs the stored action.
            container.Register<IToolbarView, ToolbarView>();
        }

        /// <summary>
        /// "Lightdesk" is the workspace type key in every registration below, so all of them must
        /// use the same string.
        /// </summary>
        public override void OnStartUp(IFenterixContainer container)
        {
            // The icon registrar is resolved and used, but unlike the other services resolved in
            // this method it is not torn down. The icon is given as an absolute pack URI.
            IMediaSessionIconRegistrar mediaSessionIconRegistrar = container.Resolve<IMediaSessionIconRegistrar>();
            mediaSessionIconRegistrar.RegisterIconForWorkspaceType("Lightdesk", new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconLightdesk.png", UriKind.Absolute));

            IOpenMediaRegistrar openMediaRegistrar = container.Resolve<IOpenMediaRegistrar>();
            // Adds the light desk to the open-media control in the Exam category with its friendly
            // name, icon, enabled and disabled tooltips and hyphenated name; the null argument
            // sits between the icon and the tooltips.
            openMediaRegistrar.RegisterWorkspaceInOpenMediaControl("Lightdesk", 
                                                                   Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace.OpenMediaCategories.Exam,
                                                                   Evvovik.MediaDisplay.Resources.Properties.Resources.LightDeskFriendlyTypeName, 
                                                                   Evvovik.MediaDisplay.Resources.Properties.ModuleResources.IconLightDesk,
                                                                   null,
                                                                   VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_EnabledViewInLightBox, 
                                                                   VelnoLin.Shell.Resources.Properties.WidgetResources.ToolTip_DisabledViewInLightBox,
                                                                   Evvovik.MediaDisplay.Resources.Properties.Resources.LightDeskFriendlyTypeNameWithHyphen);
            
            // Each registrar is torn down as soon as its registration is made, so none is held
            // beyond start-up.
            container.Teardown(openMediaRegistrar);

            // Each registrar from here on is resolved, used once and torn down before the next one
            // is resolved.
            IMediaWorkspaceNavigationRegistrar navigationRegistrar = container.Resolve<IMediaWorkspaceNavigationRegistrar>();
            // Navigation gets the same key, category, friendly name and icon as the open-media
            // control, but no tooltips.
            navigationRegistrar.RegisterWorkspaceForMediaWorkspaceNavigation("Lightdesk",
                                                                             Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace.OpenMediaCategories.Exam,
                                                                             Evvovik.MediaDisplay.Resources.Properties.Resources.LightDeskFriendlyTypeName,
                                                                             Evvovik.MediaDisplay.Resources.Properties.ModuleResources.IconLightDesk);
            
            container.Teardown(navigationRegistrar);

            // The sorter registrar takes a function of the media. The lambda below ignores its
            // argument, so every media of this workspace type gets the same hint.
            IOrderHintBasedMediaWorkspaceSorterRegistrar workspaceRegistrar = container.Resolve<IOrderHintBasedMediaWorkspaceSorterRegistrar>();
            // The sort hint is the same for all media (200); it places the light desk among other
            // workspace types that are sorted by order hint.
            workspaceRegistrar.RegisterWorkspaceType("Lightdesk", media => 200);
            container.Teardown(workspaceRegistrar);

            // The local starts as null and is then overwritten by Resolve, so only the resolved
            // value decides whether the prototype branch runs.
            LightDeskWorkspaceModel lightDeskWorkspacePrototype = null; 
            lightDeskWorkspacePrototype = container.Resolve<LightDeskWorkspaceModel>();
            // The prototype is only registered with the workspace manager when resolving it
            // returned an instance.
            if (lightDeskWorkspacePrototype != null)
            {
                // The workspace manager is resolved only inside this branch; with a null prototype
                // the manager is neither resolved nor torn down.
                IMediaWorkspaceManager mediaWorkspaceManager = container.Resolve<IMediaWorkspaceManager>();
                mediaWorkspaceManager.RegisterPrototype(lightDeskWorkspacePrototype);
                // Torn down after RegisterPrototype, following the same resolve, use, tear-down
                // pattern as the registrars above.
                container.Teardown(mediaWorkspaceManager);
            }

            // The null-conditional call skips the toolbar start-up when OnInitialization never set
            // the action.
            _startupLightDeskToolBar?.Invoke(container);
        }

    }
}
