using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Security
{
	/// <summary>
	/// Standard security handler with AES encryption: 128-bit keys (revision 4, AESV2) or
	/// 256-bit keys (revision 5, or 6 with enhanced password validation; AESV3).
	/// </summary>
	public class PdfAesSecurityHandler : PdfStandardSecurityHandler
	{
		private static readonly byte[] salt = new byte[] { 0x73, 0x41, 0x6C, 0x54 };
		private bool enhancedPasswordValidation = true;
		private byte[] fileKey;
		private byte[] userValue;
		private byte[] ownerValue;
		private byte[] userEncryptionKey;
		private byte[] ownerEncryptionKey;
		private byte[] permsValue;

		/// <summary>
		/// Creates a 128-bit AES security handler.
		/// </summary>
		public PdfAesSecurityHandler()
		{
		}

		/// <summary>
		/// Gets or sets whether 256-bit keys use the password validation of PDF 2.0
		/// (revision 6) instead of revision 5.
		/// </summary>
		public bool UseEnhancedPasswordValidation
		{
			get { return enhancedPasswordValidation; }
			set { enhancedPasswordValidation = value; }
		}

		internal override void EnableFunction()
		{
			// Revision must be set before the keys are made, because Hash checks for revision 6.
			if (KeySize == 256)
			{
				Revision = enhancedPasswordValidation ? 6 : 5;
				CreateKeys256();
				return;
			}

			Revision = 4;
			base.EnableFunction();
		}

		/// <summary>
		/// Finds the 256-bit file key after the password was checked: from /UE with the user
		/// password, otherwise from /OE with the owner password.
		/// </summary>
		internal void FreeDevice(bool userPasswordValid, byte[] userKeyValue, byte[] userEncryption, byte[] ownerKeyValue, byte[] ownerEncryption, byte[] perms)
		{
			// /U and /O hold a 32-byte hash, an 8-byte validation salt and an 8-byte key salt, so
			// the key salt is bytes 40 to 47. The owner hash also takes the first 48 bytes of /U.
			byte[] password = PasswordBytes(userPasswordValid ? UserPassword : OwnerPassword);
			byte[] intermediate;
			byte[] encryptedKey;
			if (userPasswordValid)
			{
				intermediate = Hash(password, Range(userKeyValue, 40, 8), null);
				encryptedKey = userEncryption;
			}
			else
			{
				intermediate = Hash(password, Range(ownerKeyValue, 40, 8), Range(userKeyValue, 0, 48));
				encryptedKey = ownerEncryption;
			}

			// Zero IV and no padding, so /UE or /OE must hold at least 32 bytes.
			fileKey = AesCbc(false, intermediate, new byte[16], Range(encryptedKey, 0, 32));
		}

		/// <summary>
		/// A fresh IV is prepended to each result. For example, 20 bytes pad to 32 and come out as
		/// 48; empty data comes out as 32.
		/// </summary>
		internal override byte[] Encrypt(byte[] data, int objectNumber, int generationNumber)
		{
			byte[] iv = new byte[16];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(iv);
			}

			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				using (ICryptoTransform encryptor = aes.CreateEncryptor(ObjectKey(objectNumber, generationNumber), iv))
				{
					byte[] encrypted = encryptor.TransformFinalBlock(data, 0, data.Length);
					byte[] result = new byte[16 + encrypted.Length];
					Array.Copy(iv, result, 16);
					Array.Copy(encrypted, 0, result, 16, encrypted.Length);
					return result;
				}
			}
		}

		internal override byte[] Decrypt(byte[] data, int objectNumber, int generationNumber)
		{
			// Anything shorter than an IV plus one block decrypts to nothing.
			if (data.Length < 32)
			{
				return new byte[0];
			}

			byte[] iv = Range(data, 0, 16);
			// Trailing bytes that don't fill a block are ignored. For example, 50 bytes give 32
			// bytes of ciphertext.
			int length = (data.Length - 16) / 16 * 16;
			byte[] decrypted = AesCbc(false, ObjectKey(objectNumber, generationNumber), iv, Range(data, 16, length));
			// Padding is removed by hand because AesCbc uses no padding. A padding value outside 1
			// to 16, or longer than the data, strips nothing.
			int padding = decrypted.Length > 0 ? decrypted[decrypted.Length - 1] : 0;
			if ((padding < 1) || (padding > 16) || (padding > decrypted.Length))
			{
				padding = 0;
			}
			return Range(decrypted, 0, decrypted.Length - padding);
		}

		internal override Stream Encrypt(Stream data, int objectNumber, int generationNumber)
		{
			return ToStream(Encrypt(ToArray(data), objectNumber, generationNumber));
		}

		internal override Stream Decrypt(Stream data, int objectNumber, int generationNumber)
		{
			return ToStream(Decrypt(ToArray(data), objectNumber, generationNumber));
		}

		internal override PdfCosDictionaryContainer CreateEncryptDictionary()
		{
			// For 256 bits, /U, /O, /UE, /OE and /Perms come from CreateKeys256, so EnableFunction
			// must run first. The filter /Length is in bytes, while the dictionary /Length is in
			// bits.
			PdfCosDictionaryContainer encrypt = base.CreateEncryptDictionary();
			PdfCosDictionary filter = new PdfCosDictionary();
			filter[PdfNames.Type] = new PdfCosName("/CryptFilter");
			filter["/AuthEvent"] = new PdfCosName("/DocOpen");
			PdfCosDictionary filters = new PdfCosDictionary();
			filters["/StdCF"] = filter;
			encrypt[PdfNames.CF] = filters;
			encrypt[PdfNames.StmF] = new PdfCosName("/StdCF");
			encrypt["/StrF"] = new PdfCosName("/StdCF");
			encrypt[PdfNames.R] = new PdfCosNumber(Revision);
			if (!EncryptMetadata)
			{
				encrypt[PdfNames.EncryptMetadata] = PdfCosBoolean.False;
			}

			if (KeySize == 256)
			{
				filter[PdfNames.CFM] = PdfNames.AESV3;
				filter[PdfNames.Length] = new PdfCosNumber(32);
				encrypt[PdfNames.V] = new PdfCosNumber(5);
				encrypt[PdfNames.Length] = new PdfCosNumber(256);
				encrypt[PdfNames.U] = new PdfCosString(userValue);
				encrypt[PdfNames.O] = new PdfCosString(ownerValue);
				encrypt["/UE"] = new PdfCosString(userEncryptionKey);
				encrypt["/OE"] = new PdfCosString(ownerEncryptionKey);
				encrypt["/Perms"] = new PdfCosString(permsValue);
			}
			else
			{
				filter[PdfNames.CFM] = PdfNames.AESV2;
				filter[PdfNames.Length] = new PdfCosNumber(16);
				encrypt[PdfNames.V] = new PdfCosNumber(4);
			}
			return encrypt;
		}

		/// <summary>
		/// Creates the file key and the /U, /UE, /O, /OE and /Perms values of a 256-bit handler.
		/// </summary>
		private void CreateKeys256()
		{
			// A new random file key is made on each call. In each 16 random salt bytes, the first
			// 8 validate and the last 8 derive the key.
			fileKey = RandomBytes(32);
			byte[] user = PasswordBytes(UserPassword);
			byte[] owner = PasswordBytes(OwnerPassword);

			byte[] userSalts = RandomBytes(16);
			userValue = Concat(Hash(user, Range(userSalts, 0, 8), null), userSalts);
			userEncryptionKey = AesCbc(true, Hash(user, Range(userSalts, 8, 8), null), new byte[16], fileKey);

			byte[] ownerSalts = RandomBytes(16);
			// The owner values hash the 48-byte /U, so /U must be computed first.
			ownerValue = Concat(Hash(owner, Range(ownerSalts, 0, 8), userValue), ownerSalts);
			ownerEncryptionKey = AesCbc(true, Hash(owner, Range(ownerSalts, 8, 8), userValue), new byte[16], fileKey);

			// The low four permission bytes are stored little-endian. For example, -44 gives D4 FF
			// FF FF. The result is encrypted as one ECB block with the file key.
			long permissions = Permissions;
			byte[] perms = new byte[16];
			for (int i = 0; i < 4; i++)
			{
				perms[i] = (byte)(permissions >> (8 * i));
			}
			perms[4] = perms[5] = perms[6] = perms[7] = 0xFF;
			perms[8] = (byte)(EncryptMetadata ? 'T' : 'F');
			perms[9] = (byte)'a';
			perms[10] = (byte)'d';
			perms[11] = (byte)'b';
			Array.Copy(RandomBytes(4), 0, perms, 12, 4);
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.None;
				using (ICryptoTransform encryptor = aes.CreateEncryptor(fileKey, null))
				{
					permsValue = encryptor.TransformFinalBlock(perms, 0, 16);
				}
			}
		}

		/// <summary>
		/// Object key: the 256-bit file key as it is; for 128 bits the MD5 of the file key,
		/// object number, generation and "sAlT".
		/// </summary>
		private byte[] ObjectKey(int objectNumber, int generationNumber)
		{
			// Every object uses the same 256-bit key, and the object and generation numbers are
			// ignored.
			return KeySize == 256 ? fileKey : GetObjectEncryptionKey(objectNumber, generationNumber, salt);
		}

		/// <summary>
		/// Password hash of revision 5 (SHA-256) or 6 (iterated hash).
		/// </summary>
		private byte[] Hash(byte[] password, byte[] keySalt, byte[] userKey)
		{
			// A null user key hashes as empty but is passed on to the strong hash unchanged.
			byte[] input = Concat(Concat(password, keySalt), userKey ?? new byte[0]);
			byte[] hash = new Sha256Digest().ComputeHash(input);
			if (Revision == 6)
			{
				hash = ComputeStrongHash(password, hash, userKey);
			}
			return Range(hash, 0, 32);
		}

		private static byte[] PasswordBytes(string password)
		{
			// A null password counts as empty. The cut at 127 bytes can split a multibyte
			// character.
			byte[] bytes = Encoding.UTF8.GetBytes(SaslPrep.Prepare(password ?? ""));
			return bytes.Length > 127 ? Range(bytes, 0, 127) : bytes;
		}

		/// <summary>
		/// With no padding, data must be a whole number of 16-byte blocks.
		/// </summary>
		private static byte[] AesCbc(bool encrypt, byte[] key, byte[] iv, byte[] data)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.None;
				using (ICryptoTransform transform = encrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv))
				{
					return transform.TransformFinalBlock(data, 0, data.Length);
				}
			}
		}

		private static byte[] RandomBytes(int count)
		{
			byte[] bytes = new byte[count];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(bytes);
			}
			return bytes;
		}

		private static byte[] Range(byte[] data, int offset, int count)
		{
			// The count is clamped to the bytes available. For example, offset 8 with count 8 on
			// 10 bytes gives 2.
			byte[] result = new byte[Math.Max(0, Math.Min(count, data.Length - offset))];
			Array.Copy(data, offset, result, 0, result.Length);
			return result;
		}

		private static byte[] Concat(byte[] first, byte[] second)
		{
			byte[] result = new byte[first.Length + second.Length];
			Array.Copy(first, result, first.Length);
			Array.Copy(second, 0, result, first.Length, second.Length);
			return result;
		}

		private static byte[] ToArray(Stream data)
		{
			PdfBlockStream block = data as PdfBlockStream ?? new PdfBlockStream(data);
			return block.ToArray();
		}

		private static Stream ToStream(byte[] data)
		{
			PdfBlockStream result = new PdfBlockStream();
			result.Write(data, 0, data.Length);
			// Rewound so readers start at the first byte.
			result.Position = 0;
			return result;
		}
	}
}
