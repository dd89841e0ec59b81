/*
 * Wires the media compare screen into the host container. Initialization registers the view, view
 * model and toolbar types. Startup resolves the icon registrar, registers the compare workspace
 * icon and then runs the toolbar action kept from initialization. That action field is the only
 * state the two calls share, so OnInitialization has to run before OnStartUp.
 */
#region Using Directives

using System;
using Evvovik.Business.MediaCompare;
using Evvovik.Presentation.MediaCompare.Contracts;
using Evvovik.Sidexis.Presentation.Common.Widget;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.MediaCompare.Resources.Properties;

#endregion

namespace Evvovik.Presentation.MediaCompare
{
	#region MediaComparePresentationModule

	[FenterixModuleAttribute(ModuleName = "Presentation.MediaCompare")]
	public class MediaComparePresentationModule : FenterixModuleBase
	{
		#region Private fields

		private readonly Uri	 _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.Presentation.MediaCompareModule;component/Resources/ModuleResourceDictionary.xaml");
		/// <summary>
		/// Assigned in OnInitialization from RegisterToolbar and read in OnStartUp; it holds null
		/// until initialization has run.
		/// </summary>
		private Action<IFenterixContainer> _startupMediaCompareToolBar;

		#endregion // Private fields

		#region Public properties

		public override Uri ModuleResourceDictionaryUri
		{
			get { return this._moduleResourceUri; }
		}

		#endregion // Public properties

		#region OnInitialization

		public override void OnInitialization(IFenterixContainer container)
		{
			container.Register<IMediaCompareView, MediaCompareView>();
			container.Register<IMediaCompareViewModel, MediaCompareViewModel>();

			// The toolbar is registered with the visibility controller and collect policy types
			// given here. The returned action is stored rather than run now, so toolbar startup
			// waits for OnStartUp.
			this._startupMediaCompareToolBar = container.RegisterToolbar<IToolbarView, MediaCompareToolbarVisibilityController, MediaCompareWidgetCollectPolicy>(Resources.Title_Toolbar);
			container.Register<IToolbarView, ToolbarView>();
		}
				
		#endregion // OnInitialization

		#region OnStartUp

		public override void OnStartUp(IFenterixContainer container)
		{
			var mediaSessionIconRegistrar = container.Resolve<IMediaSessionIconRegistrar>();
			mediaSessionIconRegistrar.RegisterIconForWorkspaceType("CompareDesk",
			                                                       new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconCompare.png", UriKind.Absolute));

			// Runs the stored toolbar action with this same container, after the workspace icon
			// has been registered.
			this._startupMediaCompareToolBar.InvokeIfNotNull(container);
		}

		#endregion // OnStartUp
	}

	#endregion // MediaComparePresentationModule
}
