using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

/// <summary>
/// Extension methods for <see cref="NameValueCollection"/>
/// </summary>
public static class NameValueCollectionExtensions
{
	/// <summary>
	/// Returnes configuration value for given configuration key from 
	/// given <see cref="NameValueCollection"/>
	/// </summary>
	/// <param name="nameValueCollection"><see cref="NameValueCollection"/> that contains configuration options</param>
	/// <param name="configurationKey">Configuration key which value we want to obtain</param>
	/// <param name="defaultValue">Default value</param>
	public static double GetConfigurationValue(this NameValueCollection nameValueCollection, string configurationKey, double defaultValue)
	{
		// double.Parse uses the current culture, so "1.5" may fail and return the default where
		// the decimal separator is a comma.
		return nameValueCollection.GetConfigurationValue(configurationKey, double.Parse, defaultValue);
	}

	/// <summary>
	/// Returnes configuration value for given configuration key from 
	/// given <see cref="NameValueCollection"/>
	/// </summary>
	/// <param name="nameValueCollection"><see cref="NameValueCollection"/> that contains configuration options</param>
	/// <param name="configurationKey">Configuration key which value we want to obtain</param>
	/// <param name="defaultValue">Default value</param>
	public static int GetConfigurationValue(this NameValueCollection nameValueCollection, string configurationKey, int defaultValue)
	{
		// Parsed as double then truncated, so "2.9" gives 2 and "-2.9" gives -2; a value beyond
		// int range does not throw but yields an undefined int.
		return nameValueCollection.GetConfigurationValue(configurationKey, (str) => (int)double.Parse(str), defaultValue);
	}

	/// <summary>
	/// Returnes configuration value for given configuration key from 
	/// given <see cref="NameValueCollection"/>
	/// </summary>
	/// <param name="nameValueCollection"><see cref="NameValueCollection"/> that contains configuration options</param>
	/// <param name="configurationKey">Configuration key which value we want to obtain</param>
	/// <param name="defaultValue">Default value</param>
	public static bool GetConfigurationValue(this NameValueCollection nameValueCollection, string configurationKey, bool defaultValue)
	{
		return nameValueCollection.GetConfigurationValue(configurationKey, bool.Parse, defaultValue);
	}

	/// <summary>
	/// Returnes configuration value for given configuration key from 
	/// given <see cref="NameValueCollection"/>
	/// </summary>
	/// <param name="nameValueCollection"><see cref="NameValueCollection"/> that contains configuration options</param>
	/// <param name="configurationKey">Configuration key which value we want to obtain</param>
	/// <param name="defaultValue">Default value</param>
	public static Size GetConfigurationValue(this NameValueCollection nameValueCollection, string configurationKey, Size defaultValue)
	{
		// Size.Parse rejects negative sizes, which then fall back to the default.
		return nameValueCollection.GetConfigurationValue(configurationKey, Size.Parse, defaultValue);
	}

	/// <summary>
	/// Returnes configuration value for given configuration key from 
	/// given <see cref="NameValueCollection"/>
	/// </summary>
	/// <param name="nameValueCollection"><see cref="NameValueCollection"/> that contains configuration options</param>
	/// <param name="configurationKey">Configuration key which value we want to obtain</param>
	/// <param name="defaultValue">Default value</param>
	public static TimeSpan GetConfigurationValue(this NameValueCollection nameValueCollection, string configurationKey, TimeSpan defaultValue)
	{
		return nameValueCollection.GetConfigurationValue(configurationKey, TimeSpan.Parse, defaultValue);
	}

	/// <summary>
	/// Returnes configuration value for given configuration key from 
	/// given <see cref="NameValueCollection"/>
	/// </summary>
	/// <typeparam name="T">Value parse result type</typeparam>
	/// <param name="nameValueCollection"><see cref="NameValueCollection"/> that contains configuration options</param>
	/// <param name="configurationKey">Configuration key which value we want to obtain</param>
	/// <param name="parseFunc">Value parse function</param>
	/// <param name="defaultValue">Default value</param>
	private static T GetConfigurationValue<T>(this object nameValueCollection, object configurationKey, Func<string, T> parseFunc, T defaultValue)
	{
		// Any failure, including a parse error or a non-NameValueCollection argument, is swallowed
		// and turned into the default value.
		try
		{
			if (nameValueCollection is null)
			{
				return defaultValue;
			}
			// Get joins repeated keys with commas, so a duplicated key usually fails to parse and
			// falls back to the default.
			var rawValue = ((NameValueCollection)nameValueCollection).Get((string)configurationKey);
			// A key present but set to "" is treated the same as a missing key.
			if (string.IsNullOrEmpty(rawValue))
			{
				return defaultValue;
			}
			return parseFunc(rawValue);
		}
		catch
		{
			return defaultValue;
		}
	}
}
