/*
 * Contract for the migration entry point, which receives the command-line arguments.
 */
namespace ConfigMigration.Contracts
{
    public interface IConfigMigration
    {
        void Run(string[] args);
    }
}
