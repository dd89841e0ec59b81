using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;
using Evvovik.RawDataEraser.Client.ViewInterfaces;

namespace Evvovik.RawDataEraser.Client
{
	/// <summary>
	/// The raw data eraser's settings page: its content in the given section, saved and reset through the view model
	/// that the page's view holds.
	/// </summary>
	public class DeleteRawDataModel : IDeleteRawDataModel
	{
		private readonly ILayoutManager _layoutManager;

		public DeleteRawDataModel(ISection section, ILayoutManager layoutManager)
		{
			_layoutManager = layoutManager;
			// The settings explorer resets a page before it first creates its view: there is no view model to reload then.
			Content = new Content(CreateLayoutableView, _ => ViewInstance.SaveConfiguration(), _ => ViewInstance?.LoadConfiguration());
			// The eraser's settings are the server's, so the page is global.
			section.AddCategory("DeleteRawDataCategory", "Raw data deletion", 40, null, Content);
		}

		public IContent Content { get; private set; }

		public IDeleteRawDataViewModel ViewInstance { get; set; }

		private object CreateLayoutableView()
		{
			return _layoutManager.CreateLayoutableView<IDeleteRawDataView, IDeleteRawDataViewModel, IDeleteRawDataModel>(ContextCategory.SettingsConfig, this).View;
		}
	}
}
