/*
 * Holds the exposure settings (countdown, sensor guidance, sensor holder system) in static fields
 * that all instances share, guarded by one reader-writer lock, and exposes them to the shell's
 * settings dialog. The first instance to finish Init loads the stored template configuration from
 * the data service. RegisterConfigurationSettings then creates one shared Content and adds it as a
 * category to the exposure section. The private setters mark that Content modified. Its callbacks
 * save the values back through the data service and raise StaticPropertyChanged. The setters and
 * the save path raise events only after releasing the lock.
 */
namespace Evvovik.Exposure.Client
{
	using System;
	using System.ComponentModel;
	using System.Threading;
	using System.Windows.Media;
	using Evvovik.Exposure.Common;
	using Evvovik.Exposure.Resources.Properties;
	using VelnoLin.Data.Dto.Viewsets;
	using VelnoLin.Data.Services.Contracts.Viewsets;
	using VelnoLin.Presentation.Common.Commands;
	using VelnoLin.Shell.Contracts.Settings;
	using VelnoLin.Shell.Settings;
	using VelnoLin.Tools;
	using System.Globalization;
	using System.IO;
	using System.Windows.Media.Imaging;
	using Evvovik.Exposure.Client.Viewsets.Configuration;

	/// <summary>
	///     Adapts the viewset template settings of the exposure workspace to the settings
	///     framework of the shell.<br />
	///     <b>Be aware that the static state of this class is shared
	///         by multiple components running concurrently.</b>
	/// </summary>
	public sealed class SettingsAdapter
	{
		private const int DEFAULT_ORDER_HINT_SETTINGS = 30;
		private const int DEFAULT_ORDER_HINT_TOOLS = 99;
		private const string DEFAULT_CONFIGURATION_SETTINGS_CATEGORY = "ViewsetCategory";
		private const string DEFAULT_SENSOR_ICON_PATH = "Resources\\";
		private const string DEFAULT_FILE_NAME_SENSOR_ICON_HORIZONTAL_LEFT = "SensorOrientation_hl.png";
		private const string DEFAULT_FILE_NAME_SENSOR_ICON_HORIZONTAL_RIGHT = "SensorOrientation_hr.png";
		private const string DEFAULT_FILE_NAME_SENSOR_ICON_VERTICAL_BOTTOM = "SensorOrientation_vb.png";
		private const string DEFAULT_FILE_NAME_SENSOR_ICON_VERTICAL_TOP = "SensorOrientation_vt.png";
		private const bool DEFAULT_IS_DENTAL_CHART_FDI = true;
		private const int DEFAULT_MAXIMUM_LENGTH_NAME = 250;
		private const int DEFAULT_MAXIMUM_LENGTH_DESCRIPTION = 2000;
		private const string DEFAULT_XRAY_2_D_TYPE_IDENTIFIER = "XRay2D.Intraoral";
		private const string DEFAULT_TEMPLATE_TYPE_IDENTIFIER_FORMAT = "Viewset.{0}.";
		private const string DEFAULT_TEMPLATE_NAME_FORMAT = "Template{0}";
		/// <summary>
		/// The countdown is valid from 1 to 999 seconds, both inclusive. It defaults to 5 until
		/// Init loads the stored value.
		/// </summary>
		private const int MINIMUM_EXPOSURE_COUNTDOWN_IN_SECONDS = 1;
		private const int MAXIMUM_EXPOSURE_COUNTDOWN_IN_SECONDS = 999;
		private const int DEFAULT_EXPOSURE_COUNTDOWN_IN_SECONDS = 5;
		private const bool DEFAULT_SHOW_SENSOR_GUIDANCE = true;

		// The same default as the stored template configuration's.
		private const SensorHolderSystem
			DEFAULT_SENSOR_HOLDER_SYSTEM =
				SensorHolderSystem.AimRight;

		/// <summary>
		///     Use this to synchronize all identical static properties of multiple instances.
		/// </summary>
		private static readonly ReaderWriterLockSlim _staticLock = new ReaderWriterLockSlim();

		/// <summary>
		/// Set by the first successful Init of any instance, so later instances skip loading. If
		/// applying the loaded values throws, it is reset so a later instance retries.
		/// </summary>
		private static bool _isInitialized;
		/// <summary>
		/// Created once by RegisterConfigurationSettings. While it is null, the setters change
		/// values without marking anything as modified.
		/// </summary>
		private static Content _configContent;
		/// <summary>
		/// Nullable because the setter stores whatever the editor passes, including null or
		/// out-of-range values. _lastValidExposureCountdownInSeconds keeps the last accepted value
		/// to fall back on.
		/// </summary>
		private static int? _exposureCountdownInSeconds;
		private static int _lastValidExposureCountdownInSeconds;
		private static bool _showSensorGuidance;
		private static SensorHolderSystem _sensorHolderSystem;

		private readonly ISettingsManager _settingsManager;
		private readonly IViewsetDataService _viewsetDataService;
		private readonly Func<ViewsetConfigViewModel> _viewModelFunc;

		static SettingsAdapter()
		{
			MaximumLengthName = DEFAULT_MAXIMUM_LENGTH_NAME;
			MaximumLengthDescription = DEFAULT_MAXIMUM_LENGTH_DESCRIPTION;

			XRay2DType = DEFAULT_XRAY_2_D_TYPE_IDENTIFIER;
			// With the defaults this gives "Viewset.XRay2D.Intraoral.". TemplateIdFormat below
			// becomes "Viewset.XRay2D.Intraoral.Template{0}", still holding a {0} slot for the
			// caller.
			TemplateType = string.Format(CultureInfo.InvariantCulture, DEFAULT_TEMPLATE_TYPE_IDENTIFIER_FORMAT,
				XRay2DType);
			TemplateNameFormat = DEFAULT_TEMPLATE_NAME_FORMAT;
			TemplateIdFormat = TemplateType + TemplateNameFormat;
			// Ghost texts are cut to the same limits as the fields they stand in for: 250
			// characters for the name and 2000 for the description.
			TemplateGhostTextName = Resources.ViewsetTemplateEditorGhostTextName.Substring(0,
				Math.Min(Resources.ViewsetTemplateEditorGhostTextName.Length, MaximumLengthName));
			TemplateGhostTextDescription = Resources.ViewsetTemplateEditorGhostTextDescription.Substring(0,
				Math.Min(Resources.ViewsetTemplateEditorGhostTextDescription.Length, MaximumLengthDescription));
			MinimumExposureCountdownInSeconds = MINIMUM_EXPOSURE_COUNTDOWN_IN_SECONDS;
			MaximumExposureCountdownInSeconds = MAXIMUM_EXPOSURE_COUNTDOWN_IN_SECONDS;
			// Each icon is null when its file is absent, so bindings must tolerate a missing
			// image.
			SensorIconHorizontalLeft = TryGetImage(DEFAULT_FILE_NAME_SENSOR_ICON_HORIZONTAL_LEFT);
			SensorIconHorizontalRight = TryGetImage(DEFAULT_FILE_NAME_SENSOR_ICON_HORIZONTAL_RIGHT);
			SensorIconVerticalBottom = TryGetImage(DEFAULT_FILE_NAME_SENSOR_ICON_VERTICAL_BOTTOM);
			SensorIconVerticalTop = TryGetImage(DEFAULT_FILE_NAME_SENSOR_ICON_VERTICAL_TOP);

			_exposureCountdownInSeconds = DEFAULT_EXPOSURE_COUNTDOWN_IN_SECONDS;
			_lastValidExposureCountdownInSeconds = _exposureCountdownInSeconds.Value;
			_showSensorGuidance = DEFAULT_SHOW_SENSOR_GUIDANCE;
			_sensorHolderSystem = DEFAULT_SENSOR_HOLDER_SYSTEM;
		}

		/// <summary>
		/// Every construction runs Init, but only the first successful one reads the stored
		/// configuration into the shared fields.
		/// </summary>
		public SettingsAdapter(ISettingsManager settingsManager, IViewsetDataService viewsetDataService, Func<ViewsetConfigViewModel> viewModelFunc)
		{
			_settingsManager = settingsManager;
			_viewsetDataService = viewsetDataService;
			_viewModelFunc = viewModelFunc;
			Init();
		}

		public static int OrderHintSettings => DEFAULT_ORDER_HINT_SETTINGS;
		public static int OrderHintTools => DEFAULT_ORDER_HINT_TOOLS;
		public static string ConfigurationSettingsCategory => DEFAULT_CONFIGURATION_SETTINGS_CATEGORY;
		public static int MaximumLengthName { get; }
		public static int MaximumLengthDescription { get; }
		public static string XRay2DType { get; }
		public static string TemplateType { get; }
		public static string TemplateNameFormat { get; }
		public static string TemplateIdFormat { get; }
		public static string TemplateGhostTextName { get; }
		public static string TemplateGhostTextDescription { get; }
		public static ImageSource SensorIconHorizontalLeft { get; }
		public static ImageSource SensorIconHorizontalRight { get; }
		public static ImageSource SensorIconVerticalBottom { get; }
		public static ImageSource SensorIconVerticalTop { get; }
		public static int MinimumExposureCountdownInSeconds { get; }
		public static int MaximumExposureCountdownInSeconds { get; }

		public static int? ExposureCountdownInSeconds
		{
			get
			{
				_staticLock.EnterReadLock();
				try
				{
					return _exposureCountdownInSeconds;
				}
				finally
				{
					_staticLock.ExitReadLock();
				}
			}
			private set
			{
				_staticLock.EnterWriteLock();
				try
				{
					// An unchanged value returns here. The return also skips the event below, so
					// nothing is marked modified and nothing is raised.
					if (value == _exposureCountdownInSeconds)
					{
						return;
					}

					_exposureCountdownInSeconds = value;
					// Marking the shared Content modified is what makes its save callback persist
					// the change later.
					if (_configContent != null)
					{
						_configContent.IsModified = true;
					}
				}
				finally
				{
					_staticLock.ExitWriteLock();
				}

				// Raise static event outside of lock!
				RaiseStaticPropertyChanged(nameof(ExposureCountdownInSeconds));
			}
		}

		public static bool ShowSensorGuidance
		{
			get
			{
				_staticLock.EnterReadLock();
				try
				{
					return _showSensorGuidance;
				}
				finally
				{
					_staticLock.ExitReadLock();
				}
			}
			private set
			{
				_staticLock.EnterWriteLock();
				try
				{
					if (value == _showSensorGuidance)
					{
						return;
					}

					_showSensorGuidance = value;
					if (_configContent != null)
					{
						_configContent.IsModified = true;
					}
				}
				finally
				{
					_staticLock.ExitWriteLock();
				}

				// Raise static event outside of lock!
				RaiseStaticPropertyChanged(nameof(ShowSensorGuidance));
			}
		}

		public static SensorHolderSystem SensorHolderSystem
		{
			get
			{
				_staticLock.EnterReadLock();
				try
				{
					return _sensorHolderSystem;
				}
				finally
				{
					_staticLock.ExitReadLock();
				}
			}
			private set
			{
				_staticLock.EnterWriteLock();
				try
				{
					if (value == _sensorHolderSystem)
					{
						return;
					}

					_sensorHolderSystem = value;
					if (_configContent != null)
					{
						_configContent.IsModified = true;
					}
				}
				finally
				{
					_staticLock.ExitWriteLock();
				}

				// Raise static event outside of lock!
				RaiseStaticPropertyChanged(nameof(SensorHolderSystem));
			}
		}

		/// <summary>
		/// Unlike the three properties above, this one is not guarded by the lock and raises no
		/// event.
		/// </summary>
		public static bool IsDentalChartFdi { get; internal set; } = DEFAULT_IS_DENTAL_CHART_FDI;

		public static int AppliedExposureCountdownInSeconds
		{
			get
			{
				_staticLock.EnterReadLock();
				try
				{
					// An invalid current value falls back to the last accepted one. For example, a
					// user who typed 0 after a saved 5 still gets 5.
					return IsExposureCountdownInSecondsValid(_exposureCountdownInSeconds) ? _exposureCountdownInSeconds.Value : _lastValidExposureCountdownInSeconds;
				}
				finally
				{
					_staticLock.ExitReadLock();
				}
			}
		}

		public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

		private static BitmapImage TryGetImage(string fileName)
		{
			var directoryName = Path.GetDirectoryName(typeof(SettingsAdapter).Assembly.Location);
			var fileLocation = Path.Combine(string.IsNullOrWhiteSpace(directoryName) ? string.Empty : directoryName, DEFAULT_SENSOR_ICON_PATH, fileName);
			return File.Exists(fileLocation) ? new BitmapImage(new Uri(fileLocation)) : null;
		}

		private static void RaiseStaticPropertyChanged(string propertyName)
		{
			// The sender is null because the event is static.
			StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
		}

		private static void SaveViewsetTemplates(IViewsetDataService viewsetDataService)
		{
			// The templates are fetched before the lock is taken, so the data service is never
			// called while the lock is held.
			var templates = viewsetDataService.GetTemplateConfiguration().Templates;
			ViewsetTemplateConfiguration templateConfiguration;
			bool checkSuccess;
			_staticLock.EnterWriteLock();
			try
			{
				// Saving commits the countdown. A valid value becomes the new fallback, and an
				// invalid one is reverted to the fallback: null after a saved 5 is stored and
				// saved as 5.
				checkSuccess = IsExposureCountdownInSecondsValid(_exposureCountdownInSeconds);
				if (checkSuccess)
				{
					_lastValidExposureCountdownInSeconds = _exposureCountdownInSeconds.Value;
				}
				else
				{
					_exposureCountdownInSeconds = _lastValidExposureCountdownInSeconds;
				}

				// The snapshot is built under the lock so the three values are saved consistently
				// with each other.
				templateConfiguration = new ViewsetTemplateConfiguration
				{
					Templates = templates,
					ExposureCountdownInSeconds = _exposureCountdownInSeconds.Value,
					ShowGuidanceImage = _showSensorGuidance,
					SensorHolderSystem = _sensorHolderSystem
				};
			}
			finally
			{
				_staticLock.ExitWriteLock();
			}

			viewsetDataService.SaveTemplateConfiguration(templateConfiguration);

			// Raise static event outside of lock!
			if (!checkSuccess)
			{
				RaiseStaticPropertyChanged(nameof(ExposureCountdownInSeconds));
			}
		}

		/// <summary>
		/// Null and out-of-range values are invalid. For example, 0 gives false, 1 and 999 give
		/// true, and 1000 gives false.
		/// </summary>
		public static bool IsExposureCountdownInSecondsValid(int? exposureCountdownInSeconds)
		{
			return exposureCountdownInSeconds != null &&
			       (MinimumExposureCountdownInSeconds <= exposureCountdownInSeconds) &&
			       !(MaximumExposureCountdownInSeconds < exposureCountdownInSeconds);
		}

		private void Init()
		{
			// Do NOT lock initialization - this would lead to an opportunity for deadlocks!

			_staticLock.EnterReadLock();
			try
			{
				if (_isInitialized)
				{
					return;
				}
			}
			finally
			{
				_staticLock.ExitReadLock();
			}

			// The configuration is read without holding the lock. Two instances created at once
			// may both read it, but only the first to take the write lock applies it.
			var templateConfig = _viewsetDataService.GetTemplateConfiguration();
			_staticLock.EnterWriteLock();
			try
			{
				if (_isInitialized) // Check again, since we may have been staggering on the way from read lock to write lock!
				{
					return;
				}

				_isInitialized = true;
				// The stored value is clamped into range: 0 becomes 1, 1500 becomes 999, and 20
				// stays 20.
				_exposureCountdownInSeconds = MinimumExposureCountdownInSeconds > templateConfig.ExposureCountdownInSeconds
					? MinimumExposureCountdownInSeconds
					: MaximumExposureCountdownInSeconds < templateConfig.ExposureCountdownInSeconds
						? MaximumExposureCountdownInSeconds
						: templateConfig.ExposureCountdownInSeconds;
				_lastValidExposureCountdownInSeconds = _exposureCountdownInSeconds.Value;
				_showSensorGuidance = templateConfig.ShowGuidanceImage;
				_sensorHolderSystem = templateConfig.SensorHolderSystem;
			}
			catch
			{
				// Only failures while applying values land here. A throw from
				// GetTemplateConfiguration above leaves the flag false anyway.
				_isInitialized = false;
				throw;
			}
			finally
			{
				_staticLock.ExitWriteLock();
			}

			// Do NOT call RaiseStaticPropertyChanged because it is too early to notify during initialization!
		}

		internal void RegisterConfigurationSettings()
		{
			// Do NOT lock registrations - this would lead to an opportunity for deadlocks!

			_staticLock.EnterReadLock();
			try
			{
				if (_configContent != null)
				{
					return;
				}
			}
			finally
			{
				_staticLock.ExitReadLock();
			}

			// The section lookup happens outside the lock. If the section is missing, nothing is
			// registered and _configContent stays null, so a later call tries again.
			var section = _settingsManager.GetSection("UiWorkspaceSelect_Exposure");
			if (section == null)
			{
				return;
			}

			Content content;
			_staticLock.EnterWriteLock();
			try
			{
				// This re-check means only one caller creates the Content when several race past
				// the read-locked check.
				if (_configContent != null)
				{
					return;
				}

				// Initialize
				_configContent = new Content(() => new ViewsetConfigView(_viewModelFunc()),
					settings =>
					{
						// This callback persists values only when something was modified, which
						// makes SaveViewsetTemplates validate and write the current values.
						if (settings.IsModified)
						{
							SaveViewsetTemplates(_viewsetDataService);
						}
					},
					settings =>
					{
						if (!settings.IsModified)
						{
							return;
						}

						// All three properties are announced together, since any of them may have
						// changed.
						RaiseStaticPropertyChanged(nameof(ExposureCountdownInSeconds));
						RaiseStaticPropertyChanged(nameof(ShowSensorGuidance));
						RaiseStaticPropertyChanged(nameof(SensorHolderSystem));
					});
				// The Content is copied to a local so AddCategory can run after the lock is
				// released.
				content = _configContent;
			}
			catch
			{
				_configContent = null;
				throw;
			}
			finally
			{
				_staticLock.ExitWriteLock();
			}

			// Register new section
			section.AddCategory(ConfigurationSettingsCategory, Resources.Viewset_TemplatesTitle, OrderHintSettings, null, content, null);
		}

		internal int? SetExposureCountdownInSeconds(int? seconds)
		{
			// The value is read back through the locked getter. Null or out-of-range input is
			// returned as stored, not corrected.
			ExposureCountdownInSeconds = seconds;

			return ExposureCountdownInSeconds;
		}

		internal bool SetShowSensorGuidance(bool showSensorGuidance)
		{
			ShowSensorGuidance = showSensorGuidance;

			return ShowSensorGuidance;
		}

		internal SensorHolderSystem SetSensorHolderSystem(SensorHolderSystem sensorHolderSystem)
		{
			SensorHolderSystem = sensorHolderSystem;

			return SensorHolderSystem;
		}
	}
}
