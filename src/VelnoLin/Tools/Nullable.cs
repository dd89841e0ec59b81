/*
 * Turns a nullable struct into text with a caller-supplied translation, or an empty string when it
 * holds no value.
 */
using System;
using System.Diagnostics;

public static class Nullable
{
	[DebuggerNonUserCode]
	public static string ToStringOrEmptyIfNull<T>(this T? enumerable, Func<T, string> valueTranslation) where T : struct
	{
		return enumerable.HasValue ? valueTranslation(enumerable.Value) : string.Empty;
	}
}
