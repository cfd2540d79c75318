/*
 * Wraps strings in DES encryption (ECB mode, PKCS7 padding) and carries the result as Base64 text.
 * Encrypt appends this device's unique identifier before encrypting, and Decrypt strips it out
 * afterwards, so a round trip on the same device returns the input. The one-argument pair reads
 * the key and the on/off switch from the component registered in Awake, so it must have awoken
 * first; the other overloads take the key as an argument and always encrypt.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
namespace TanksMP {
	public class Encryptor : MonoBehaviour {
		/// <summary>
		/// Set by Awake; if several of these components exist, the last one to wake is the one the
		/// static methods use.
		/// </summary>
		private static Encryptor instance;

		public bool encrypt;
		/// <summary>
		/// Its UTF-8 bytes become the DES key, which must come to eight bytes or assigning Key
		/// throws.
		/// </summary>
		public string secret = "abcd1234";

		// Use this for initialization
		void Awake () {
			instance = this;
		}

		public static Encryptor GetInstance() {
			return instance;
		}

		public static string Encrypt(string toEncrypt) {
			// With the switch off the text passes through unchanged, so Decrypt must see the same
			// setting to undo it.
			if (!instance.encrypt) return toEncrypt;

			toEncrypt += SystemInfo.deviceUniqueIdentifier;

			byte[] keyArray = UTF8Encoding.UTF8.GetBytes(instance.secret);
			byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);
			byte[] resultArray = null;

			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			des.Key = keyArray;
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = des.CreateEncryptor();

			// PKCS7 pads to whole 8-byte blocks: a 20-byte input becomes 24 bytes, which Base64
			// turns into 32 characters.
			resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

			return Convert.ToBase64String(resultArray, 0, resultArray.Length);
		}

		public static string Decrypt(string toDecrypt) {
			if (!instance.encrypt) return toDecrypt;

			byte[] keyArray = UTF8Encoding.UTF8.GetBytes(instance.secret);
			byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);
			byte[] resultArray = null;

			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			des.Key = keyArray;
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = des.CreateDecryptor();
			resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);

			// Replace removes every occurrence of this device's identifier, so text encrypted on
			// another device keeps that device's identifier, and a matching run inside the
			// original text is removed as well.
			return Encoding.UTF8.GetString(resultArray, 0, resultArray.Length).Replace(SystemInfo.deviceUniqueIdentifier, string.Empty);
		}

		public static string Encrypt(string toEncrypt, string _secret) {
			toEncrypt += SystemInfo.deviceUniqueIdentifier;

			byte[] keyArray = UTF8Encoding.UTF8.GetBytes(_secret);
			byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);
			byte[] resultArray = null;

			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			des.Key = keyArray;
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = des.CreateEncryptor();

			resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

			return Convert.ToBase64String(resultArray, 0, resultArray.Length);
		}

		public static string Decrypt(string toDecrypt, string _secret) {
			byte[] keyArray = UTF8Encoding.UTF8.GetBytes(_secret);
			byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);
			byte[] resultArray = null;

			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			des.Key = keyArray;
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = des.CreateDecryptor();
			resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);

			return Encoding.UTF8.GetString(resultArray, 0, resultArray.Length).Replace(SystemInfo.deviceUniqueIdentifier, string.Empty);
		}

		public static string Encrypt(string toEncrypt, string _secret, int length) {
			toEncrypt += SystemInfo.deviceUniqueIdentifier;

			byte[] keyArray = UTF8Encoding.UTF8.GetBytes(_secret);
			byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);
			byte[] resultArray = null;

			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			des.Key = keyArray;
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = des.CreateEncryptor();

			resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

			// Substring throws if length exceeds the Base64 text's length.
			return Convert.ToBase64String(resultArray, 0, resultArray.Length).Substring(0, length);
		}

		public static string Decrypt(string toDecrypt, string _secret, int length) {
			byte[] keyArray = UTF8Encoding.UTF8.GetBytes(_secret);
			byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);
			byte[] resultArray = null;

			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			des.Key = keyArray;
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = des.CreateDecryptor();
			resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);

			// The cut is applied after the identifier is removed, so length counts characters of
			// the recovered text.
			return Encoding.UTF8.GetString(resultArray, 0, resultArray.Length).Replace(SystemInfo.deviceUniqueIdentifier, string.Empty).Substring(0, length);
		}
	}
}
