/*
 * Registers the export plugin settings page in a settings section and builds its view lazily. The
 * constructor passes three delegates to a Content object. One creates the view and its view model,
 * one saves through that view model, and one drops it. The view model reports edits back through a
 * callback that sets the content's modified flag.
 */
using Evvovik.Presentation.Export.Configuration;
using VelnoLin.Shell.Settings;
using VelnoLin.Shell.Contracts.Settings;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Presentation.Export.ExportPluginSettings
{
	public class ExportPluginSettingsController
	{
		#region fields

		/// <summary>
		/// Represents this settings content
		/// </summary>
		private readonly Content _content;

		#endregion

		#region Constructors

		/// <summary>
		/// The view factory delegate reads both dependency fields, so they are assigned before the
		/// Content is built.
		/// </summary>
		public ExportPluginSettingsController(ISection section, IExportPluginsFactory exportPluginsFactory, ExportPluginConfigurationProvider exportPluginConfigurationProvider)
		{
			_exportPluginConfigurationProvider = exportPluginConfigurationProvider;
			_exportPluginsFactory = exportPluginsFactory;

			_content = new Content(
				() => CreateExportPluginSettingsView(),
				settings => _exportPluginSettingsViewModel.Save(),
				settings => _exportPluginSettingsViewModel = null);

			section.AddCategory("ExportPluginCategory", Evvovik.Export.Resources.Properties.Resources.ExportPluginConfigurationCategoryName, 30, _content);
		}

		#endregion

		private ExportPluginSettingsView CreateExportPluginSettingsView()
		{
			_exportPluginSettingsViewModel = new ExportPluginSettingsViewModel(_exportPluginConfigurationProvider, _exportPluginsFactory,
				 isModified => { _content.IsModified = isModified; });

			return new ExportPluginSettingsView(_exportPluginSettingsViewModel);
		}

		private ExportPluginSettingsViewModel _exportPluginSettingsViewModel;
		private readonly IExportPluginsFactory _exportPluginsFactory;
		private readonly ExportPluginConfigurationProvider _exportPluginConfigurationProvider;
	}
}
