/*
 * Encrypts and decrypts a database descriptor's password through an IDataEncryptor, and leaves
 * descriptors that use integrated security unchanged. Otherwise both methods return a new
 * descriptor with only the password replaced, so the input object's password is not reassigned.
 */
using System;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    public class DatabaseDescriptorProtector : IDatabaseDescriptorProtector
    {
        /// <summary>
        /// Shortest password that Unprotect treats as encrypted. A 12-character password, for
        /// example, is taken as plain text and returned as is.
        /// </summary>
        internal const int MinEncryptedPasswordLength = 1024;

        private readonly IDataEncryptor _dataEncryptor;

        public DatabaseDescriptorProtector(IDataEncryptor dataEncryptor)
        {
            _dataEncryptor = dataEncryptor ?? throw new ArgumentNullException("dataEncryptor");
        }

        public DatabaseDescriptor Protect(DatabaseDescriptor databaseDescriptor)
        {
            if (databaseDescriptor == null)
                throw new ArgumentNullException("databaseDescriptor");

            // Integrated security needs no stored password, so the same instance is returned
            // rather than a copy.
            if (databaseDescriptor.UseIntegratedSecurity)
                return databaseDescriptor;

            return new DatabaseDescriptor(databaseDescriptor)
            {
                Password = _dataEncryptor.Encrypt(databaseDescriptor.Password)
            };
        }

        public DatabaseDescriptor Unprotect(DatabaseDescriptor databaseDescriptor)
        {
            if (databaseDescriptor == null)
                throw new ArgumentNullException("databaseDescriptor");

            if (databaseDescriptor.UseIntegratedSecurity)
                return databaseDescriptor;

            // check length of encrypted password, 
            // as a new non encrypted configuration file may be used
            var encryptedDbPassword = databaseDescriptor.Password;
            // A null password makes this lifted comparison null, which counts as false, so a null
            // password goes on to Decrypt instead of being returned.
            if (encryptedDbPassword?.Length < MinEncryptedPasswordLength)
            {
                return databaseDescriptor;
            }

            return new DatabaseDescriptor(databaseDescriptor)
            {
                Password = _dataEncryptor.Decrypt(databaseDescriptor.Password)
            };
        }
    }
}
