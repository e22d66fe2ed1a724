/*
 * Encrypts and decrypts strings with AES under a key and IV held in static fields. The same text
 * therefore always produces the same Base64 output, and DecryptString reverses EncryptString.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SQLSrvGUI
{
	/// <summary>
	/// 口令的对称加密：固定密钥，结果为 Base64 文本（可直接放入 SQL 字符串和引擎的 -P "…" 参数）。
	/// 服务器端组件用同一密钥解密。
	/// </summary>
	public class Encrypt
	{
		private static readonly byte[] key = Encoding.ASCII.GetBytes("SQLSrvGUI.Backup.Password.Key.01");
		private static readonly byte[] iv = Encoding.ASCII.GetBytes("SQLSrvGUI.IV.016");

		public string EncryptString(string text)
		{
			using (Aes aes = Aes.Create())
			using (ICryptoTransform t = aes.CreateEncryptor(key, iv))
			{
				byte[] data = Encoding.UTF8.GetBytes(text);
				// Aes defaults to PKCS7 padding, so the output is the UTF-8 byte count rounded up
				// to the next 16. For example, 5 bytes become 16 bytes, which is 24 Base64
				// characters.
				return Convert.ToBase64String(t.TransformFinalBlock(data, 0, data.Length));
			}
		}

		public string DecryptString(string text)
		{
			using (Aes aes = Aes.Create())
			using (ICryptoTransform t = aes.CreateDecryptor(key, iv))
			{
				// Text that is not Base64 throws FormatException. Data that does not decrypt under
				// this key fails at padding removal with CryptographicException.
				byte[] data = Convert.FromBase64String(text);
				return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
			}
		}
	}
}
