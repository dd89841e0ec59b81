/*
 * ErrorDetected's explicit 4 matches its position; NotStarted follows as 5, and the default is
 * SyncStarted.
 */
namespace Evvovik.EO2RawDataMigration.Dto
{
    public enum MigrationStateEnum
    {
        SyncStarted,

        SyncCompleted,

        AsyncStarted,

        AsyncCompleted,

        ErrorDetected = 4,

        NotStarted
    }
}
