using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// A SHA-2 digest used by the AES-256 key computations.
	/// </summary>
	internal abstract class Sha2Digest
	{
		/// <summary>
		/// Creates the underlying algorithm.
		/// </summary>
		protected abstract HashAlgorithm CreateAlgorithm();

		/// <summary>
		/// Digest of the data.
		/// </summary>
		internal byte[] ComputeHash(byte[] data)
		{
			return ComputeHash(data, 0, data.Length);
		}

		/// <summary>
		/// Digest of count bytes of the data from offset.
		/// </summary>
		internal byte[] ComputeHash(byte[] data, int offset, int count)
		{
			using (HashAlgorithm algorithm = CreateAlgorithm())
			{
				return algorithm.ComputeHash(data, offset, count);
			}
		}
	}

	/// <summary>
	/// SHA-256.
	/// </summary>
	internal class Sha256Digest : Sha2Digest
	{
		protected override HashAlgorithm CreateAlgorithm()
		{
			return SHA256.Create();
		}
	}

	/// <summary>
	/// SHA-384 or SHA-512, by the number of bits given.
	/// </summary>
	internal class Sha384Or512Digest : Sha2Digest
	{
		private int bits;

		internal Sha384Or512Digest(int bits)
		{
			this.bits = bits;
		}

		protected override HashAlgorithm CreateAlgorithm()
		{
			return bits == 384 ? (HashAlgorithm)SHA384.Create() : SHA512.Create();
		}
	}
}
