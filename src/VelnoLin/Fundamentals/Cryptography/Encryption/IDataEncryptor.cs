namespace VelnoLin.Fundamentals.Cryptography.Encryption
{
    /// <summary>
    /// Encrypts short texts, such as stored passwords, so that only this installation can read
    /// them back.
    /// </summary>
    public interface IDataEncryptor
    {
        /// <summary>
        /// Null stays null.
        /// </summary>
        string Encrypt(string plainText);

        /// <summary>
        /// Null stays null.
        /// </summary>
        string Decrypt(string cipherText);
    }
}
