/*
 * Extension methods that turn a string into Base64 Rijndael CBC ciphertext and back. Both methods
 * derive the key from the pass phrase and use the same fixed initialization vector, so text must
 * be decrypted with the phrase it was encrypted with.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Evvovik.Api.AppServices.V5.EntitySynchronisation.Backend
{
	public static class Encrypt
	{
		/// <summary>
		/// Shared by both methods. Its UTF-8 bytes must be as long as the cipher block, 16 bytes
		/// for the default 128-bit block, or creating the transform throws. Changing it makes
		/// existing ciphertexts unreadable.
		/// </summary>
		private const string initVector = "INIT_VECTOR_0000";

		//Key bits of the encryption algorithm
		private const int keysize = 256;

		//Encrypt
		public static string EncryptString(this string plainText, string passPhrase)
		{
			byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
			byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
			// With no salt the derivation is deterministic, so the same phrase yields the same 32
			// key bytes in both methods.
			var pidb = new PasswordDeriveBytes(passPhrase, null);
			byte[] keyBytes = pidb.GetBytes(keysize / 8);
			var symmetricKey = new RijndaelManaged { Mode = CipherMode.CBC };
			ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);
			using (var memoryStream = new MemoryStream())
			{
				using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
				{
					cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
					// This writes the final padded block; reading the stream before it would lose
					// the tail. For example, 5 plaintext bytes pad to one 16-byte block, which is
					// 24 Base64 characters.
					cryptoStream.FlushFinalBlock();
					byte[] cipherTextBytes = memoryStream.ToArray();
					memoryStream.Close();
					cryptoStream.Close();
					return Convert.ToBase64String(cipherTextBytes);
				}
			}
		}

		//Decrypt
		public static string DecryptString(this string cipherText, string passPhrase)
		{
			byte[] initVectorBytes = Encoding.UTF8.GetBytes(initVector);
			// Input that is not valid Base64 throws FormatException here.
			byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
			var pidb = new PasswordDeriveBytes(passPhrase, null);
			byte[] keyBytes = pidb.GetBytes(keysize / 8);
			var symmetricKey = new RijndaelManaged { Mode = CipherMode.CBC };
			ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);
			var memoryStream = new MemoryStream(cipherTextBytes);
			using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
			{
				// Padded ciphertext is never shorter than its plaintext, so this buffer is large
				// enough. decryptedByteCount trims the unused remainder.
				var plainTextBytes = new byte[cipherTextBytes.Length];
				int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
				memoryStream.Close();
				cryptoStream.Close();
				return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
			}
		}
	}
}
