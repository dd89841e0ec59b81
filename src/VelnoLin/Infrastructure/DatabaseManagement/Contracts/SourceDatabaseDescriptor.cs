/*
 * Names the logical data and log files of the database a backup was taken from, either given
 * explicitly or derived from the database name. Both constructors reject blank names and the
 * setters are private. A constructed instance therefore always holds non-blank names, and Assert
 * can only fail on a null reference.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public static class SourceDatabaseDescriptorExtensions
    {
        public static void Assert(this SourceDatabaseDescriptor sourceDatabaseDescriptor)
        {
            Assertion.NotNull(sourceDatabaseDescriptor, () => sourceDatabaseDescriptor);
            Assertion.NotNullOrWhiteSpace(sourceDatabaseDescriptor.SourceDatabaseLogicalDataFileName, () => sourceDatabaseDescriptor.SourceDatabaseLogicalDataFileName);
            Assertion.NotNullOrWhiteSpace(sourceDatabaseDescriptor.SourceDatabaseLogicalLogFileName, () => sourceDatabaseDescriptor.SourceDatabaseLogicalLogFileName);
        }

        public static string ToLogMessage(this SourceDatabaseDescriptor sourceDatabaseDescriptor)
        {
            return sourceDatabaseDescriptor != null
                ? $"Source database descriptor: source database logical data file name: '{sourceDatabaseDescriptor.SourceDatabaseLogicalDataFileName}'." +
                $" Source database logical logfile name: '{sourceDatabaseDescriptor.SourceDatabaseLogicalLogFileName}'."
                : "Source database descriptor: null.";
        }
    }

    public class SourceDatabaseDescriptor
    {
        /// <summary>
        /// Derives the log name by appending "_log": "Patients" gives the data name "Patients" and
        /// the log name "Patients_log".
        /// </summary>
        public SourceDatabaseDescriptor(string sourceDatabaseName)
        {
            Assertion.NotNullOrWhiteSpace(sourceDatabaseName, () => sourceDatabaseName);
            SourceDatabaseLogicalDataFileName = sourceDatabaseName;
            SourceDatabaseLogicalLogFileName = sourceDatabaseName + "_log";
        }

        /// <summary>
        /// Takes both names as given, with no relation required between them.
        /// </summary>
        public SourceDatabaseDescriptor(string sourceDatabaseLogicalDataFileName, string sourceDatabaseLogicalLogFileName)
        {
            Assertion.NotNullOrWhiteSpace(sourceDatabaseLogicalDataFileName, () => sourceDatabaseLogicalDataFileName);
            Assertion.NotNullOrWhiteSpace(sourceDatabaseLogicalLogFileName, () => sourceDatabaseLogicalLogFileName);
            SourceDatabaseLogicalDataFileName = sourceDatabaseLogicalDataFileName;
            SourceDatabaseLogicalLogFileName = sourceDatabaseLogicalLogFileName;
        }

        public string SourceDatabaseLogicalDataFileName { get; private set; }

        public string SourceDatabaseLogicalLogFileName { get; private set; }
    }
}
