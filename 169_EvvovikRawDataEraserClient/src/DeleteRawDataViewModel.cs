using System;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Presentation.Common;
using Evvovik.RawDataEraser.Client.ViewInterfaces;
using Evvovik.RawDataEraser.ServiceContracts;

namespace Evvovik.RawDataEraser.Client
{
	/// <summary>
	/// The raw data eraser's settings page over the server's eraser service: the deletion interval and the erasers'
	/// categories of its current settings, saved back as a whole; delete now runs one category at once.
	/// </summary>
	public class DeleteRawDataViewModel : ViewModelBase<IDeleteRawDataModel>, IDeleteRawDataViewModel
	{
		private readonly IRawDataEraserService _rawDataEraserService;
		private EraserOverviewDatagram _settings = new EraserOverviewDatagram();
		private DeletionInterval _frequency;
		private string _globalErrorString = string.Empty;
		private string _globalInfoString = string.Empty;

		public DeleteRawDataViewModel(IRawDataEraserService rawDataEraserService)
		{
			_rawDataEraserService = rawDataEraserService;
			Categories = new ObservableCollection<RawDataCategoryDatagramViewModel>();
		}

		public ObservableCollection<RawDataCategoryDatagramViewModel> Categories { get; private set; }

		public DeletionInterval Frequency
		{
			get { return _frequency; }
			// A chosen interval marks the page modified, so that the settings explorer saves it.
			set { CompareSetRaiseProperty(ref _frequency, value, () => Frequency, () => Model.Content.IsModified = true); }
		}

		// The schedule's time of day and its day (of the week for Weekly, of the month for Monthly), edited in the
		// loaded settings, which the save stores as a whole.
		public short TimeOfDayHour
		{
			get { return _settings.ActivationSettings.TimeOfDayHour; }
			set { _settings.ActivationSettings.TimeOfDayHour = value; Edited(() => TimeOfDayHour); }
		}

		public short TimeOfDayMinute
		{
			get { return _settings.ActivationSettings.TimeOfDayMinute; }
			set { _settings.ActivationSettings.TimeOfDayMinute = value; Edited(() => TimeOfDayMinute); }
		}

		public short DayOfInterval
		{
			get { return _settings.ActivationSettings.DayOfInterval; }
			set { _settings.ActivationSettings.DayOfInterval = value; Edited(() => DayOfInterval); }
		}

		public string GlobalErrorString
		{
			get { return _globalErrorString; }
			set { CompareSetRaiseProperty(ref _globalErrorString, value, () => GlobalErrorString); }
		}

		public string GlobalInfoString
		{
			get { return _globalInfoString; }
			set { CompareSetRaiseProperty(ref _globalInfoString, value, () => GlobalInfoString); }
		}

		public void LoadConfiguration()
		{
			_settings = _rawDataEraserService.GetCurrentSettings();
			_frequency = _settings.ActivationSettings.DeletionInterval;
			RaisePropertyChanged(() => Frequency);
			RaisePropertyChanged(() => TimeOfDayHour);
			RaisePropertyChanged(() => TimeOfDayMinute);
			RaisePropertyChanged(() => DayOfInterval);
			Categories.Clear();
			foreach (var category in _settings.EraserSettings.SelectMany(eraser => eraser.RawDataCategories))
			{
				Categories.Add(new RawDataCategoryDatagramViewModel(category));
			}
		}

		public void SaveConfiguration()
		{
			_settings.ActivationSettings.DeletionInterval = Frequency;
			_rawDataEraserService.UpdateSettings(_settings);
		}

		public void DeleteRawDataNow(Guid categoryGuid)
		{
			_rawDataEraserService.RunNow(_settings.EraserSettings.SelectMany(eraser => eraser.RawDataCategories).Single(category => category.Guid == categoryGuid));
		}

		private void Edited(System.Linq.Expressions.Expression<Func<short>> property)
		{
			Model.Content.IsModified = true;
			RaisePropertyChanged(property);
		}

		/// <summary>
		/// The model's content is saved and reset through this view model.
		/// </summary>
		protected override void ModelChanged(IDeleteRawDataModel oldModel, IDeleteRawDataModel newModel)
		{
			newModel.ViewInstance = this;
		}
	}
}
