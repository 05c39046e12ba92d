using System;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Buffered AES-CBC cipher with PKCS#7 padding over the block cipher AesCbcCipher: whole
	/// blocks are passed on as they fill, the padding is added (or checked and removed) at the end.
	/// When decrypting, the last whole block is held back until the end, since it carries the
	/// padding.
	/// </summary>
	internal class AesCbcPkcs7Cipher
	{
		private AesCbcCipher variableToken;
		private bool rootSession;
		private byte[] userDataLength = new byte[16];
		private int propStoreMap;

		/// <summary>
		/// Sets the cipher up for encryption or decryption; the IV comes before the key.
		/// </summary>
		internal void Init(bool forEncryption, byte[] iv, byte[] key)
		{
			this.variableToken = new AesCbcCipher();
			this.variableToken.Init(forEncryption, key, iv);
			this.rootSession = forEncryption;
			this.propStoreMap = 0;
		}

		/// <summary>
		/// The number of bytes ProcessBytes writes for count more input bytes.
		/// </summary>
		internal int GetUpdateOutputSize(int count)
		{
			int total = this.propStoreMap + count;
			int rest = total % 16;
			if (rest == 0 && !this.rootSession)
			{
				return Math.Max(0, total - 16);
			}
			return total - rest;
		}

		/// <summary>
		/// The number of bytes ProcessBytes and DoFinal write together for count more
		/// input bytes.
		/// </summary>
		internal int GetOutputSize(int count)
		{
			int total = this.propStoreMap + count;
			return this.rootSession ? total - total % 16 + 16 : total;
		}

		/// <summary>
		/// Processes input and writes the whole blocks done so far; returns the bytes written.
		/// </summary>
		internal int ProcessBytes(byte[] input, int offset, int count, byte[] output, int outputOffset)
		{
			int written = 0;
			for (int i = 0; i < count; i++)
			{
				if (this.propStoreMap == 16)
				{
					written += this.variableToken.ProcessBlock(this.userDataLength, 0, output, outputOffset + written);
					this.propStoreMap = 0;
				}
				this.userDataLength[this.propStoreMap++] = input[offset + i];
			}
			if (this.propStoreMap == 16 && this.rootSession)
			{
				written += this.variableToken.ProcessBlock(this.userDataLength, 0, output, outputOffset + written);
				this.propStoreMap = 0;
			}
			return written;
		}

		/// <summary>
		/// Finishes: pads and encrypts the last block, or decrypts it and strips the padding.
		/// Returns the bytes written.
		/// </summary>
		internal int DoFinal(byte[] output, int outputOffset)
		{
			if (this.rootSession)
			{
				byte pad = (byte)(16 - this.propStoreMap);
				for (int i = this.propStoreMap; i < 16; i++)
				{
					this.userDataLength[i] = pad;
				}
				this.propStoreMap = 0;
				return this.variableToken.ProcessBlock(this.userDataLength, 0, output, outputOffset);
			}
			if (this.propStoreMap != 16)
			{
				throw new InvalidOperationException("The encrypted data is not a whole number of blocks.");
			}
			byte[] block = new byte[16];
			this.variableToken.ProcessBlock(this.userDataLength, 0, block, 0);
			this.propStoreMap = 0;
			int padding = block[15];
			if (padding < 1 || padding > 16)
			{
				throw new InvalidOperationException("The padding of the decrypted data is not valid.");
			}
			Array.Copy(block, 0, output, outputOffset, 16 - padding);
			return 16 - padding;
		}
	}
}
