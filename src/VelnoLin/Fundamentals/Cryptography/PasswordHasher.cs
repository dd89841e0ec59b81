namespace VelnoLin.Fundamentals.Cryptography
{
    using System;
    using System.Security.Cryptography;

    /// <summary>
    /// Salted password hashes (PBKDF2 with HMAC-SHA1). A salted hash is the random salt followed by
    /// the derived key, so it carries all that is needed to verify a password against it.
    /// </summary>
    public static class PasswordHasher
    {
        private const int SaltLength = 16;
        private const int HashLength = 32;
        private const int Iterations = 10000;

        /// <summary>
        /// Each call draws a new salt, so the same password gives a different hash every time.
        /// </summary>
        public static byte[] CreateSaltedHash(string password)
        {
            if (password == null)
                throw new ArgumentNullException(nameof(password));

            var salt = new byte[SaltLength];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);

            var saltedHash = new byte[SaltLength + HashLength];
            Buffer.BlockCopy(salt, 0, saltedHash, 0, SaltLength);
            Buffer.BlockCopy(DeriveKey(password, salt), 0, saltedHash, SaltLength, HashLength);
            return saltedHash;
        }

        /// <summary>
        /// The salted hash as Base64 text.
        /// </summary>
        public static string CreateSaltedHashString(string password) => Convert.ToBase64String(CreateSaltedHash(password));

        /// <summary>
        /// True when the Base64 text is a salted hash of this password. Text that is no salted hash
        /// at all verifies no password.
        /// </summary>
        public static bool VerifySaltedHashString(string password, string saltedHashString)
        {
            if (password == null || string.IsNullOrEmpty(saltedHashString))
                return false;

            byte[] saltedHash;
            try
            {
                saltedHash = Convert.FromBase64String(saltedHashString);
            }
            catch (FormatException)
            {
                return false;
            }

            if (saltedHash.Length != SaltLength + HashLength)
                return false;

            var salt = new byte[SaltLength];
            Buffer.BlockCopy(saltedHash, 0, salt, 0, SaltLength);
            var hash = DeriveKey(password, salt);

            // Every byte is compared, so the time taken does not tell how much of the hash matched.
            var difference = 0;
            for (var i = 0; i < HashLength; i++)
                difference |= hash[i] ^ saltedHash[SaltLength + i];
            return difference == 0;
        }

        private static byte[] DeriveKey(string password, byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, Iterations))
                return pbkdf2.GetBytes(HashLength);
        }
    }
}
