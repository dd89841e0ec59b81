using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Settings
{

    /// <summary>
    /// Extensions to <see cref="DatabaseSettingsKey"/>.
    /// </summary>
    static class DatabaseSettingsKeyExtensions
    {

        /// <summary>
        /// Assert the key.
        /// </summary>
        /// <param name="key"></param>
        public static void Assert(this DatabaseSettingsKey key)
        {
            // Checks in order: the key, then its DatabaseKey, then the name. The first failure
            // stops the checks, so later members are never read through a null.
            Assertion.NotNull(key, () => key);
            Assertion.NotNull(key.DatabaseKey, () => key.DatabaseKey);
            Assertion.NotNullOrWhiteSpace(key.DatabaseKey.Name, () => key.DatabaseKey.Name);
        }

        /// <summary>
        /// Convert the database setings key into text suitable for log messages.
        /// </summary>
        /// <param name="key">The database settings key.</param>
        /// <returns>A text appropriate to log messages.</returns>
        public static string ToLogMessage(this DatabaseSettingsKey key) => key == null
            ? "Database settings key is null."
            : key.ToLogMessageInternal();
    }
}
