using System;
using System.Security.Cryptography;
using System.Text;

namespace ValreNor
	{
	public static class CryptoLib
		{
		#region YANDEX realisation
		/// <summary>
		/// Encrypt with the Triple DES algorithm.
		/// The MD5 hash generator is used to convert the passphrase into a TripleDES key. 
		/// </summary> 
		public static string EncryptByTripleDES(string msg, string key)
			{
			if (string.IsNullOrWhiteSpace(key))
				throw new ArgumentException("key");

			// A null or empty message returns an empty string without encrypting.
			if (string.IsNullOrEmpty(msg))
				return string.Empty;

			string result;
			byte[] inputByteArray = Encoding.UTF8.GetBytes(msg);
			using(TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
				{
				using(MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
					{
					// MD5 of the ASCII key bytes yields 16 bytes, which become the TripleDES key.
					tdes.Key = md5.ComputeHash(Encoding.ASCII.GetBytes(key));
					tdes.IV  = TripleDES_IV;

					// The result is the Base64 ciphertext, using the provider's default cipher
					// mode and padding.
					result = Convert.ToBase64String(tdes.CreateEncryptor().TransformFinalBlock(inputByteArray, 0, inputByteArray.Length));
					}
				}
			return result;
			}

		// IV - initialization vectors 0xF0, 0x4, 0x2E, 0x1E, 0x1, 0x4D, 0xAC, 0x3A
		static readonly byte[] TripleDES_IV = new byte[8] {240, 4, 46, 30, 1, 77, 172, 58};
		#endregion YANDEX realisation
		}
	}
