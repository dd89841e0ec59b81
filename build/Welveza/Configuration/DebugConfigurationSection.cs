using System;
using System.Configuration;

namespace WELVEZA.Configuration
{
	/// <summary>
	/// <see langword="class"/> to hold all debug settings.
	/// </summary>
	internal class DebugConfigurationSection : ConfigurationSection
	{
		/// <summary>
		/// Gets automatically inserted to <see langword="config"/> file, if not present. If a XML section is present to the corresponding child element, this property will be filled with this value.
		/// Step executions will be executed in the selected <see cref="VelnoLin.Tools.Order.OrderExecutionMode"/>. Available values are
		/// <see cref="VelnoLin.Tools.Order.OrderExecutionMode.AutoAccept"/> or <see cref="VelnoLin.Tools.Order.OrderExecutionMode.Manual"/>
		/// </summary>
		[ConfigurationProperty(nameof(OrderExecutionMode), IsRequired = false, DefaultValue = "AutoAccept")]
		internal string OrderExecutionMode => GetValueOrDefault(nameof(OrderExecutionMode), "AutoAccept");

		/// <summary>
		/// Gets the value of a property from core setting of CORE_SETTINGS_NAME configuration file by using the configuration manager.
		/// </summary>
		/// <typeparam name="T">A generic parameter of type T. A Valid type supported by the configuration manager. Eg: bool, int, string, etc.</typeparam>
		/// <param name="propertyName">The name of the configuration property to search for.</param>
		/// <param name="defaultValue">The value that is returned in case the property cannot be found.</param>
		/// <param name="correctionFunc">A optinal method that can correct wrong values.</param>
		/// <returns>The value of the property if found; otherwise, the default value.</returns>
		private T GetValueOrDefault<T>(string propertyName, T defaultValue, Func<T, T> correctionFunc = null)
		{
			// Any failure while reading, casting or correcting the value falls through to the
			// default value, so this method never throws.
			try
			{
				// The indexer yields the attribute's DefaultValue when the XML attribute is
				// absent, so the defaultValue parameter is returned only when reading or the cast
				// fails.
				var propValue = (T)base[propertyName];

				// Without a correction function the raw configured value is returned unchanged.
				if (correctionFunc != null)
				{
					propValue = correctionFunc(propValue);
				}

				return propValue;
			}
			catch
			{
				// ignored >> usedefault value
			}

			return defaultValue;
		}
	}
}
