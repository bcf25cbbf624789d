/*
 * Converts strings to and from Base64 text that has been Triple DES encrypted, using a key derived
 * on each call by MD5-hashing the static passphrase field. encrypt goes from UTF-8 text to
 * ciphertext to Base64, and decrypt reverses each step, so input to decrypt must come from encrypt
 * with the same passphrase.
 */
using System;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public static class Encryptor
{

	static string hash = "ENCRYPTION_KEY_PLACEHOLDER";

	public static string encrypt(string input)
	{

		byte[] bytes = Encoding.UTF8.GetBytes(input);

		using (MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider())
		{
			// MD5 gives 16 bytes, which Triple DES accepts as a two-part key; decrypt derives it
			// identically so the keys match.
			byte[] KEY = provider.ComputeHash(Encoding.UTF8.GetBytes(hash));

			using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider()
			{
				Key = KEY,
				Mode = CipherMode.ECB,
				Padding = PaddingMode.PKCS7
			})
			{
				byte[] result = tdes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length);
				return Convert.ToBase64String(result, 0, result.Length);
			}
		}

	}

	public static string decrypt(string input)
	{
		byte[] bytes = Convert.FromBase64String(input);

		using (MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider())
		{
			byte[] KEY = provider.ComputeHash(Encoding.UTF8.GetBytes(hash));

			using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider()
			{
				Key = KEY,
				Mode = CipherMode.ECB,
				Padding = PaddingMode.PKCS7
			})
			{
				byte[] decode = tdes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length);
				return Encoding.UTF8.GetString(decode);
			}
		}
	}
}
