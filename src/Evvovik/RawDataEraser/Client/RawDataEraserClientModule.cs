using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.RawDataEraser.Client.ViewInterfaces;

namespace Evvovik.RawDataEraser.Client
{
	/// <summary>
	/// Adds the raw data eraser's settings page to the general settings section, with its view and view model.
	/// </summary>
	[FenterixModule(ModuleName = "Evvovik.RawDataEraser.Client")]
	public class RawDataEraserClientModule : FenterixModuleBase
	{
		private ISection _generalSection;

		public override void OnPreInitialization(IFenterixContainer container)
		{
			// The section of the site management module's pages: the settings manager returns the one of that key.
			_generalSection = container.Resolve<ISettingsManager>().CreateSection(
				"UiWorkspaceSelect_General",
				VelnoLin.Resources.Properties.BasicResources.GeneralSettings,
				VelnoLin.Resources.Properties.BasicResources.GeneralSettings,
				new System.Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/IconSettings.png"),
				1);
		}

		public override void OnInitialization(IFenterixContainer container)
		{
			container.RegisterSingletonInstance<IDeleteRawDataModel, DeleteRawDataModel>(
				new FenterixInjectionConstructor(_generalSection, typeof(ILayoutManager)));
			container.Register<IDeleteRawDataView, DeleteRawDataView>();
			container.Register<IDeleteRawDataViewModel, DeleteRawDataViewModel>();
		}

		public override void OnStartUp(IFenterixContainer container)
		{
			// Resolving the page's model adds it to the section.
			container.Resolve<IDeleteRawDataModel>();
		}
	}
}
