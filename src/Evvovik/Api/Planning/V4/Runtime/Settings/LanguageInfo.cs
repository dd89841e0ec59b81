using System.Globalization;

namespace Evvovik.Api.Planning.V4.Runtime.Settings
{
	/// <summary>
	/// Contains configured language specific information.
	/// </summary>
	public sealed class LanguageInfo
	{
		internal LanguageInfo()
		{
			// UI culture is taken as the user culture and the formatting culture as the system
			// culture, both from the constructing thread.
			UserCulture = CultureInfo.CurrentUICulture;
			SystemCulture = CultureInfo.CurrentCulture;
		}

		/// <summary>
		/// Gets the user's configured culture.
		/// </summary>
		public CultureInfo UserCulture { get; private set; }

		/// <summary>
		/// Gets the computer's system culture information.
		/// </summary>
		public CultureInfo SystemCulture { get; private set; }
	}
}
