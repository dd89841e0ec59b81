/*
 * Computes checksums of files, byte arrays, strings and streams and returns them as text. Each
 * public overload wraps its input in a stream and passes it to the stream overload. That overload
 * picks a .NET hash provider from the enum and returns uppercase hex. For Crc32 it instead runs a
 * table-driven CRC loop and returns the value in decimal. The CRC lookup table is built once in a
 * static field and shared by every call.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VelnoLin.Tools.Cryptography
{
    /// <summary>
    /// Manages Checksuum Calculations
    /// </summary>
    public abstract class HashingAlgorithm
    {
        /// <summary>
        /// Type of the hash Algorithm used 
        /// </summary>
        public enum HashAlgorithmType
        {
#pragma warning disable SA1602 // Enum elements should be documented
            Md5 = 0,
            Sha1 = 1,
            Sha256 = 2,
            Sha384 = 3,
            Sha512 = 4,
            Ripemd160 = 5,
            Crc32 = 6
#pragma warning restore SA1602 // Enum elements should be documented
        }

        #region public methods
        /// <summary>
        /// Builds a Hash from a specified File.
        /// </summary>
        /// <param name="fullFilePath">Full path to the file.</param>
        /// <param name="hashAlgorithm">Hash algorithm to use.</param>
        /// <returns>CheckSum in String.</returns>
        public static string ComputeFileHash(string fullFilePath, HashAlgorithmType hashAlgorithm)
        {
            // File.Exists also returns false for a null or malformed path, so those cases surface
            // as FileNotFoundException rather than ArgumentException.
            if (!File.Exists(fullFilePath))
            {
                throw new FileNotFoundException("Can not find file " + fullFilePath);
            }

            // The 4 MiB buffer batches file reads, and disposing the BufferedStream also closes
            // the underlying file.
            using (Stream inputStream = new BufferedStream(File.OpenRead(fullFilePath), 4 * 1024 * 1024))
            {
                return ComputeHash(inputStream, hashAlgorithm);
            }
        }

        /// <summary>
        /// Builds a Hash from a specified Array of Bytes.
        /// </summary>
        /// <param name="arrInputBytes">Array of bytes to hash.</param>
        /// <param name="hashAlgorithm">Hash algorithm to use.</param>
        /// <returns>CheckSum in String.</returns>
        public static string ComputeHash(byte[] arrInputBytes, HashAlgorithmType hashAlgorithm)
        {
            // Empty arrays are rejected here, so an empty input never reaches a hash provider.
            if (arrInputBytes == null || arrInputBytes.Length == 0)
            {
                throw new ArgumentException("No DataInput to hash !");
            }

            string hashValue;
            using (MemoryStream inputStream = new MemoryStream(arrInputBytes))
            {
                hashValue = ComputeHash(inputStream, hashAlgorithm);
            }

            return hashValue;
        }

        /// <summary>
        /// Builds a Hash from a specified text string (UTF 16).
        /// </summary>
        /// <param name="inputText">String to build the hash from.</param>
        /// <param name="hashAlgorithm">Hash algorithm to use.</param>
        /// <returns>CheckSum in String.</returns>
        public static string ComputeHash(string inputText, HashAlgorithmType hashAlgorithm)
        {
            if (string.IsNullOrEmpty(inputText))
            {
                throw new ArgumentException("No DataInput to hash !");
            }

            string hashValue;
            // Encoding.Unicode gives UTF-16 little-endian bytes without a byte-order mark, so "ab"
            // hashes the four bytes 61 00 62 00, and the result differs from hashing the UTF-8
            // bytes.
            using (MemoryStream inputStream = new MemoryStream(Encoding.Unicode.GetBytes(inputText)))
            {
                hashValue = ComputeHash(inputStream, hashAlgorithm);
            }
            
            return hashValue;
        }

        /// <summary>
        /// Builds a hash from a <see cref="Stream"/> object.
        /// </summary>
        public static string ComputeHash(Stream inputStream, HashAlgorithmType hashAlgorithm)
        {
            // Length throws NotSupportedException on non-seekable streams, and hashing reads from
            // the stream's current position, not from zero.
            if (inputStream == null || !inputStream.CanRead || inputStream.Length == 0)
            {
                throw new ArgumentException("No DataInput to hash !");
            }

            HashAlgorithm hashAlgorithmCryptoProvider;

            switch (hashAlgorithm)
            {
                case HashAlgorithmType.Md5:
                    hashAlgorithmCryptoProvider = new MD5CryptoServiceProvider();
                    break;
                case HashAlgorithmType.Sha1:
                    hashAlgorithmCryptoProvider = new SHA1CryptoServiceProvider();
                    break;
                case HashAlgorithmType.Sha256:
                    hashAlgorithmCryptoProvider = new SHA256Managed();
                    break;
                case HashAlgorithmType.Sha384:
                    hashAlgorithmCryptoProvider = new SHA384Managed();
                    break;
                case HashAlgorithmType.Sha512:
                    hashAlgorithmCryptoProvider = new SHA512Managed();
                    break;
                case HashAlgorithmType.Ripemd160:
                    hashAlgorithmCryptoProvider = new RIPEMD160Managed();
                    break;
                case HashAlgorithmType.Crc32:
                    // Crc32 bypasses the provider path and formats the unsigned value in decimal,
                    // so 255 becomes "255", unlike the hex used for the other algorithms.
                    return ComputeCrc32Value(inputStream).ToString(CultureInfo.InvariantCulture);
                default:
                    // An integer cast to the enum outside 0 to 6 lands here.
                    throw new ArgumentException("Hash-Algorithm unknown");
            }

            byte[] hashValue = hashAlgorithmCryptoProvider.ComputeHash(inputStream);

            hashAlgorithmCryptoProvider.Clear();

            // BitConverter yields text like "0A-FF", and stripping the dashes gives uppercase hex
            // "0AFF", two characters per hash byte, so MD5 gives 32 characters.
            return BitConverter.ToString(hashValue).Replace("-", string.Empty);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Each entry starts as its byte value and is shifted right eight times, XORing in the
        /// constant whenever the bit shifted out was 1, so entry 0 stays 0.
        /// </summary>
        private static uint[] BuildCrc32Table()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint entry = i;
                for (int j = 0; j < 8; j++)
                {
                    if ((entry & 1) == 1)
                    {
                        entry = (entry >> 1) ^ 0xedb88320;
                    }
                    else
                    {
                        entry >>= 1;
                    }
                }

                table[i] = entry;
            }

            return table;
        }

        private static readonly uint[] Crc32Table = BuildCrc32Table();

        /// <summary>
        /// The argument is cast to Stream inside the try, so a non-Stream argument or any read
        /// error makes the method return 0.
        /// </summary>
        private static uint ComputeCrc32Value(object inputStream)
        {
            uint width = 0;

            try
            {
                uint startvalue = 0xffffffff;
                uint crc = startvalue;
                int count;
                byte[] bytes = new byte[4 * 1024 * 1024];

                while ((count = ((Stream)inputStream).Read(bytes, 0, 4 * 1024 * 1024)) > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // The low byte of the running crc, XORed with the input byte, selects the
                        // table entry: a starting crc of 0xffffffff and byte 0x00 give index 0xff.
                        int index = (bytes[i] ^ (int)crc) & 0xff;
                        // The mask, divide and second mask together equal crc >> 8, and since &
                        // binds tighter than ^, that shifted value is then XORed with the table
                        // entry.
                        crc = ((crc & 0xffffff00) / 0x100) & 0x00ffffff ^ Crc32Table[index];
                    }
                }

                // Inverting the register, which started at all ones, produces the result, so a
                // stream with no bytes left to read would give 0.
                width = ~crc;
            }
            catch
            {
                width = 0;
            }

            return width;
        }
        #endregion
    }
}
