namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    /// <summary>
    /// Defines an assistent interface for (en-/de-)crypting properties of a <see cref="DatabaseDescriptor"/>.
    /// </summary>
    public interface IDatabaseDescriptorProtector
    {
        /// <summary>
        /// Decrypts protected properties of the <see cref="DatabaseDescriptor"/>.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor that might have encrypted properties.</param>
        /// <returns>Returns an descrypted version of <see cref="DatabaseDescriptor"/>.</returns>
        DatabaseDescriptor Unprotect(DatabaseDescriptor databaseDescriptor);

        /// <summary>
        /// Encrypts sensitive properties of the <see cref="DatabaseDescriptor"/>.
        /// </summary>
        /// <param name="databaseDescriptor">Specifies a database descriptor that might have sensitive properties.</param>
        /// <returns>Returns an encrypted version of <see cref="DatabaseDescriptor"/>.</returns>
        DatabaseDescriptor Protect(DatabaseDescriptor databaseDescriptor);
    }
}
