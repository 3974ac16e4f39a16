/*
 * Encrypts and decrypts strings with Rijndael, keyed by the SHA-256 hash of the passphrase, with
 * the IV taken from the MD5 hash of that key. The same text and passphrase therefore give the same
 * Base64 output, and Decrypt reverses Encrypt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace mesh
{
	/// <summary>
	/// Encrypts the password stored in mesh.exe.config: Rijndael keyed by a hash of the key,
	/// the result as Base64 text.
	/// </summary>
	public class EncDec
	{
		private static ICryptoTransform Transform(string key, bool encrypt)
		{
			Rijndael alg = Rijndael.Create();
			byte[] hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
			// SHA-256 gives 32 bytes, so the key is 256 bits; MD5 gives the 16-byte IV that the
			// default block size needs.
			alg.Key = hash;
			alg.IV = MD5.Create().ComputeHash(hash);
			return encrypt ? alg.CreateEncryptor() : alg.CreateDecryptor();
		}

		public static string Encrypt(string clearText, string key)
		{
			// An empty or null password is returned unchanged rather than becoming a padded cipher
			// block.
			if (clearText == null || clearText == "") return clearText;
			byte[] data = Encoding.UTF8.GetBytes(clearText);
			return Convert.ToBase64String(Transform(key, true).TransformFinalBlock(data, 0, data.Length));
		}

		public static string Decrypt(string cipherText, string key)
		{
			if (cipherText == null || cipherText == "") return cipherText;
			byte[] data = Convert.FromBase64String(cipherText);
			return Encoding.UTF8.GetString(Transform(key, false).TransformFinalBlock(data, 0, data.Length));
		}
	}
}
