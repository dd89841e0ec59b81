using System;
using System.ComponentModel;
using System.Linq.Expressions;
using VelnoLin.Presentation.Common;
using Evvovik.RawDataEraser.Resources;
using Evvovik.RawDataEraser.ServiceContracts;

namespace Evvovik.RawDataEraser.Client
{
	/// <summary>
	/// Wraps one retention category for binding; edits go straight into the wrapped datagram, so it
	/// always holds what the screen shows, including invalid values.
	/// </summary>
	public class RawDataCategoryDatagramViewModel : ViewModelBase, IDataErrorInfo
	{
		private readonly RawDataCategoryDatagram _rawDataCategoryDatagram;
		private bool _hasError;

		public RawDataCategoryDatagramViewModel(RawDataCategoryDatagram rawDataCategoryDatagram)
		{
			_rawDataCategoryDatagram = rawDataCategoryDatagram;
			_hasError = false;
		}

		public Guid Guid { get { return _rawDataCategoryDatagram.Guid; } }
		public string Title { get { return _rawDataCategoryDatagram.Title; } }

		public bool IsEnabled
		{
			get { return _rawDataCategoryDatagram.IsEnabled; }
			set
			{
				_rawDataCategoryDatagram.IsEnabled = value;
				RaisePropertyChanged(() => IsEnabled);
			}
		}

		public int EffectivePeroidInDays
		{
			get { return _rawDataCategoryDatagram.EffectivePeroidInDays; }
			set
			{
				_rawDataCategoryDatagram.EffectivePeroidInDays = value;
				RaisePropertyChanged(() => EffectivePeroidInDays);
			}
		}

		public bool HasError
		{
			get { return _hasError; }
			private set
			{
				_hasError = value;
				RaisePropertyChanged(() => HasError);
			}
		}

		#region Implementation of IDataErrorInfo

		/// <summary>
		/// Gets the error message for the property with the given name.
		/// </summary>
		/// <returns>
		/// The error message for the property, or null if there is none.
		/// </returns>
		/// <param name="propertyName">The name of the property whose error message to get. </param>
		public string this[string propertyName]
		{
			get
			{
				string error = null;

				// The string must match the property name exactly; renaming EffectivePeroidInDays
				// without changing it silently drops validation.
				if (propertyName == "EffectivePeroidInDays")
				{
					// Zero is accepted; only negative periods are errors.
					if (EffectivePeroidInDays < 0)
					{
						error = ClientModuleResources.StringEffectivePeriodOfTimeNegativeErrorText;
						// HasError is only updated when WPF asks for this property's error, so it
						// reflects the last validation pass, not the current value directly.
						HasError = true;
					}
					else
					{
						HasError = false;
					}
				}

				return error;
			}
		}

		/// <summary>
		/// Gets a message that describes any validation errors for the object.
		/// </summary>
		/// <returns>
		/// Always null.
		/// </returns>
		public string Error
		{
			// Validation is per property only, so an object-level error is never reported.
			get { return null; }
		}

		#endregion
	}
}
