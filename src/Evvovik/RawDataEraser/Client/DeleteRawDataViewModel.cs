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
		private short _timeOfDayHour;
		private short _timeOfDayMinute;
		private short _dayOfInterval;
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

		// The schedule's time of day and its day (of the week for Weekly, of the month for Monthly), loaded and saved as the interval is.
		public short TimeOfDayHour
		{
			get { return _timeOfDayHour; }
			set { CompareSetRaiseProperty(ref _timeOfDayHour, value, () => TimeOfDayHour, () => Model.Content.IsModified = true); }
		}

		public short TimeOfDayMinute
		{
			get { return _timeOfDayMinute; }
			set { CompareSetRaiseProperty(ref _timeOfDayMinute, value, () => TimeOfDayMinute, () => Model.Content.IsModified = true); }
		}

		public short DayOfInterval
		{
			get { return _dayOfInterval; }
			set { CompareSetRaiseProperty(ref _dayOfInterval, value, () => DayOfInterval, () => Model.Content.IsModified = true); }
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
			_timeOfDayHour = _settings.ActivationSettings.TimeOfDayHour;
			_timeOfDayMinute = _settings.ActivationSettings.TimeOfDayMinute;
			_dayOfInterval = _settings.ActivationSettings.DayOfInterval;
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
			_settings.ActivationSettings.TimeOfDayHour = TimeOfDayHour;
			_settings.ActivationSettings.TimeOfDayMinute = TimeOfDayMinute;
			_settings.ActivationSettings.DayOfInterval = DayOfInterval;
			_rawDataEraserService.UpdateSettings(_settings);
		}

		public void DeleteRawDataNow(Guid categoryGuid)
		{
			_rawDataEraserService.RunNow(_settings.EraserSettings.SelectMany(eraser => eraser.RawDataCategories).Single(category => category.Guid == categoryGuid));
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
