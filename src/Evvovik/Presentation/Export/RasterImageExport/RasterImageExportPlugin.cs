using System;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;
using RI = Evvovik.Export.Resources.Properties;

namespace Evvovik.Presentation.Export.RasterImageExport
{
	public class RasterImageExportPlugin : NotifyPropertyChangedBase, IExportPlugin
	{
		private readonly IRasterImageExportModel _rasterImageExportModel;
		private readonly IExportableImageViewProvider _exportableImageViewProvider;

		public RasterImageExportPlugin(IRasterImageExportModel rasterImageExportModel,
			 IExportableImageViewProvider exportableImageViewProvider)
		{
			_exportableImageViewProvider = exportableImageViewProvider;
			_rasterImageExportModel = rasterImageExportModel;
		}

		/// <summary>
		///     Gets the name of the plugin that will be used in the settings
		/// </summary>
		public string Name => RI.Resources.RasterImageExportName;

		/// <summary>
		///     Gets the heading of the plugin (shown in selectable views)
		/// </summary>
		public string Heading => RI.Resources.RasterImageExportHeading;

		/// <summary>
		///     Gets the description of the plugin that will be visable in the views
		/// </summary>
		public string Description => RI.Resources.RasterImageExportDescription;

		/// <summary>
		///     Gets the path to the icon displayed in export section
		/// </summary>
		public Uri ExportIcon => new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/Icon_2DExportb.png");

		/// <summary>
		///     Gets the tool tip of the export icon in export section
		/// </summary>
		public string ToolTip => null;

		/// <summary>
		/// The plugin is enabled only while at least one exportable image view exists. Refresh
		/// raises IsEnabled so the UI re-queries it.
		/// </summary>
		public bool IsEnabled => _exportableImageViewProvider.ExportableImageViewInfo.Any();

		/// <summary>
		///     Plugin will show it's UI
		/// </summary>
		public void ShowExport() => _rasterImageExportModel.ShowExport();

		public void Refresh()
		{
			RaisePropertyChanged(() => IsEnabled);
		}

		public void CancelExport()
		{
			// Passing false, unlike the Cancel command in RasterImageExportViewModel which passes
			// true, distinguishes a cancel requested through the plugin from one the user triggers
			// in the export view.
			_rasterImageExportModel.CancelExport(false);
		}
	}
}
