/*
 * Holds the paths of a database's data file and log file, with a check that both are non-blank and
 * a log text that shows both.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public static class DatabaseFileDescriptorExtensions
    {
        public static void Assert(this DatabaseFileDescriptor databaseFileDescriptor)
        {
            Assertion.NotNull(databaseFileDescriptor, () => databaseFileDescriptor);
            Assertion.NotNullOrWhiteSpace(databaseFileDescriptor.DatabaseFilePath, () => databaseFileDescriptor.DatabaseFilePath);
            Assertion.NotNullOrWhiteSpace(databaseFileDescriptor.DatabaseLogFilePath, () => databaseFileDescriptor.DatabaseLogFilePath);
        }

        /// <summary>
        /// Unlike the credential log text, nothing is masked here; both paths are printed in full.
        /// </summary>
        public static string ToLogMessage(this DatabaseFileDescriptor databaseFileDescriptor)
        {
            return databaseFileDescriptor != null
                ? $"Database file descriptor: DatabaseFilePath: '{databaseFileDescriptor.DatabaseFilePath}'. DatabaseLogFilePath: '{databaseFileDescriptor.DatabaseLogFilePath}'."
                : "Database file descriptor: null.";
        }
    }

    public class DatabaseFileDescriptor
    {
        public string DatabaseFilePath { get; set; }

        public string DatabaseLogFilePath { get; set; }
    }
}
