using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// AES in CBC mode without padding, processed block by block; the chaining carries over
	/// from one block to the next.
	/// </summary>
	internal class AesCbcCipher
	{
		private ICryptoTransform transform;

		/// <summary>
		/// Sets up encryption (or decryption) with the key and initialization vector.
		/// </summary>
		internal void Init(bool encrypt, byte[] key, byte[] iv)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.None;
				aes.Key = key;
				aes.IV = iv;
				transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
			}
		}

		/// <summary>
		/// Processes one 16-byte block and returns the number of bytes written.
		/// </summary>
		internal int ProcessBlock(byte[] input, int inputOffset, byte[] output, int outputOffset)
		{
			return transform.TransformBlock(input, inputOffset, 16, output, outputOffset);
		}
	}
}
