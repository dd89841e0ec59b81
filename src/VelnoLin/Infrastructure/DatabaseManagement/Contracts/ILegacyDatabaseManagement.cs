namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines methods for managing legacy database content.
    /// </summary>
    public interface ILegacyDatabaseManagement
    {
        /// <summary>
        /// Executes generic script for setting various permission to a certain admin and standard (login) user.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies the database on which the user will be repaired.</param>
        /// <param name="adminUser">Specifies the name of the admin (login) user.</param>
        /// <param name="standardUser">Specifies the name of the standard (login) user.</param>
        void RepairUsers(DatabaseDescriptor databaseDescriptor, string adminUser, string standardUser);
    }
}
