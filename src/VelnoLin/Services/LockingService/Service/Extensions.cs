/*
 * Normalizes identifiers: null or whitespace becomes empty; other input is trimmed and lowercased.
 */
namespace VelnoLin.Services.LockingService.Service
{
	/// <summary>
	/// Identifier string processing helper
	/// </summary>
	internal static class Extensions
	{
		public static string ToIdentifierString(this string sourceString)
		{
			return string.IsNullOrWhiteSpace(sourceString) ? string.Empty : sourceString.Trim().ToLower();
		}
	}
}
