/*
 * Looks up the translated text of an enum value as a string property on a resource class.
 * ToTranslation builds the property name with GetNamingConvention, has
 * ThrowsAnExceptionIfTranslationNotFound throw when no such property exists, then reads the
 * property's value statically.
 */
namespace VelnoLin.Tools.Enumerations.Extensions;

using Exceptions;
using System;
using System.Diagnostics;
using System.Reflection;

/// <summary>
/// Provides assistance for enumerations.
/// </summary>
public static class EnumerationExtensions
{
	[DebuggerNonUserCode]
	public static string ToTranslation<TResourceFile, TEnum>(this TEnum enumValue) where TEnum : struct, IFormattable, IComparable, IConvertible
	{
		PropertyInfo propertyInfo = typeof(TResourceFile).GetProperty(GetNamingConvention<TEnum>(enumValue), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

		// Throws before the read, so the null-conditional call below never receives a missing
		// property.
		ThrowsAnExceptionIfTranslationNotFound<TResourceFile, TEnum>(enumValue, propertyInfo);

		return (string)propertyInfo?.GetValue(null, null);
	}

	private static void ThrowsAnExceptionIfTranslationNotFound<TResourceFile, TEnum>(TEnum enumValue, object propertyInfo) where TEnum : struct, IComparable, IConvertible, IFormattable
	{
		if (propertyInfo == null)
		{
			throw new FenterixTranslationNotDefinedForEnumValueException(string.Format(Properties.ExceptionResources.FenterixTranslationNotDefinedForEnumValueException_Template, typeof(TEnum).Name, enumValue, typeof(TResourceFile).FullName));
		}
	}

	private static string GetNamingConvention<TEnum>(this TEnum enumValue) where TEnum : struct, IFormattable, IComparable, IConvertible
	{
		// Joins the enum type name and the value's text with an underscore, e.g. Color.Red gives
		// "Color_Red".
		return $"{typeof(TEnum).Name}_{enumValue}";
	}
}
