/*
 * Connects the export plugin settings to the module lifecycle. Pre-initialization creates the
 * output settings section and keeps it in a field. Initialization registers the settings
 * controller as a singleton whose constructor gets that section plus two types resolved by the
 * container. Start-up resolves the controller, so its constructor adds its category to the
 * section. The section field must be set before the registration reads it.
 */
using System;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Presentation.Export.ExportPluginSettings
{
	[FenterixModule(ModuleName = "Business.ExportPluginSettings")]
	public class ExportPluginSettingsModule : FenterixModuleBase
	{
		#region members

		/// <summary>
		///     Defines the output Settings section.
		/// </summary>
		private ISection _outputSection;

		#endregion

		#region regular module lifetime methods

		/// <summary>
		///     This is performed in at first
		/// </summary>
		public override void OnPreInitialization(IFenterixContainer container)
		{
			// settings
			var settingsManager = container.Resolve<ISettingsManager>();
			// The same section identifier is returned as the preferred category of
			// RasterImageExportView.
			_outputSection = settingsManager.CreateSection("UiWorkspaceSelect_Output",
				Evvovik.Export.Resources.Properties.Resources.SettingsSectionTitle,
				Evvovik.Export.Resources.Properties.Resources.SettingsSectionLongTitle,
				new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/IconSettings.png"), 10);

			container.Teardown(settingsManager);
		}

		public override void OnInitialization(IFenterixContainer container)
		{
			container.RegisterSingletonInstance<ExportPluginSettingsController>(
				new FenterixInjectionConstructor(_outputSection,
                    typeof(Evvovik.Sidexis.Business.Common.Contracts.Export.IExportPluginsFactory),
					typeof(Export.Configuration.ExportPluginConfigurationProvider)));
		}

		public override void OnStartUp(IFenterixContainer container)
		{
			// The resolved instance is discarded; resolving it is what runs the controller
			// constructor and adds the category.
			container.Resolve<ExportPluginSettingsController>();
		}

		#endregion
	}
}
