/*
 * Names the two migration kinds, master and client, as string constants.
 */
namespace ConfigMigration.Contracts
{
    public static class MigrationTypes
    {
        public const string Master = "Master";
        public const string Client = "Client";
    }
}
