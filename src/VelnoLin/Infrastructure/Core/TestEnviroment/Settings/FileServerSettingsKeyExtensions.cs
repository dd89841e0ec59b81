/*
 * Adds validation and logging helpers for file server keys: Assert checks the key, then its
 * FileServerKey, then that key's name, while ToLogMessage returns fixed text for a null key.
 */
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Settings
{
	internal static class FileServerSettingsKeyExtensions
	{
		public static void Assert(this FileServerSettingsKey key)
		{
			Assertion.NotNull(key, () => key);
			Assertion.NotNull(key.FileServerKey, () => key.FileServerKey);
			Assertion.NotNullOrWhiteSpace(key.FileServerKey.Name, () => key.FileServerKey.Name);
		}

		public static string ToLogMessage(this FileServerSettingsKey key)
		{
			return
				key == null
				? "File server settings key is null."
				: key.ToLogMessageInternal();
		}
	}
}
