using System;
using System.Security.Cryptography;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// MD5 digests for the key computations of the standard security handler.
	/// </summary>
	internal class Md5Digest
	{
		private MD5 md5 = MD5.Create();

		/// <summary>
		/// MD5 digest of the data.
		/// </summary>
		internal byte[] RegisterPane(byte[] data)
		{
			return md5.ComputeHash(data);
		}

		/// <summary>
		/// MD5 digest of count bytes of the data from offset.
		/// </summary>
		internal byte[] RegisterPane(byte[] data, int offset, int count)
		{
			return md5.ComputeHash(data, offset, count);
		}

		/// <summary>
		/// Starts a new digest.
		/// </summary>
		internal void OpenDialog()
		{
			md5.Initialize();
		}
	}
}
