/*
 * Derives and checks the keys of the PDF standard password security handler, and is the base class
 * for the RC4 and AES handlers. The properties store the passwords, key size, revision and a
 * permission bit mask. RebuildTreeNode then runs a fixed chain: padded passwords, then the /O
 * value, then the document encryption key, then the /U value, because each step reads the one
 * before it. On load, CloseSolution calls TestNetwork to parse the encrypt dictionary and build a
 * handler, then tries the password as user password (SearchDeployment) and then as owner password
 * (UnregisterActivity). SetupRC4 and EncryptRC4 share the stateRC4 permutation, so each EncryptRC4
 * call must follow a SetupRC4 call with the intended key.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.NetStandard;
using System;
using System.IO;
using System.Text;

namespace Mivoza.Pdf.Core.Security
{
	/// <summary>
	/// Base class for standard security handlers.
	/// </summary>
	public abstract class PdfStandardSecurityHandler : PdfSecurityHandler
	{

		/// <summary>
		/// RC4 permutation that SetupRC4 fills and EncryptRC4 keeps changing, so each SetupRC4 call
		/// replaces any earlier key state.
		/// </summary>
		protected byte[] stateRC4 = new byte[256];

		/// <summary>
		/// 32 filler bytes used whole when a password is absent, and used to fill the rest of any
		/// password shorter than 32 bytes.
		/// </summary>
		private byte[] stanardPadding = new byte[32] { 0x28, 0xbf, 0x4e, 0x5e, 0x4e, 0x75, 0x8a, 0x41, 0x64, 0x00, 0x4e, 0x56, 0xff, 0xfa, 0x01, 0x08,
													  0x2e, 0x2e, 0x00, 0xb6, 0xd0, 0x68, 0x3e, 0x80, 0x2f, 0x0c, 0xa9, 0xfe, 0x64, 0x53, 0x69, 0x7a };

		/// <summary>
		/// The 32-byte /O value: either computed by ComputeOwnerKey or copied from a loaded file,
		/// and written out by CreateEncryptDictionary.
		/// </summary>
		protected byte[] ownerKey = new byte[32];
		/// <summary>
		/// Receives the padded 32-byte form of transformedKey, which comes from the user password,
		/// and feeds both the /O encryption and the encryption key hash.
		/// </summary>
		private byte[] ownerKeyEncrypt = new byte[32];
		/// <summary>
		/// The 32-byte /U value; on the extended path only the first 16 bytes are computed and the
		/// rest are random.
		/// </summary>
		protected byte[] userKey = new byte[32];
		/// <summary>
		/// Padded 32-byte form of the owner password, hashed to get the RC4 key that encrypts /O.
		/// </summary>
		private byte[] userKeyEncrypt = new byte[32];
		private string userPassword;
		private string ownerPassword;
		private bool encryptMetadata;
		private int keySize;
		private int revision;
		private bool storedFlag;
		/// <summary>
		/// Byte form of the user password; UnregisterActivity replaces it with the 32 bytes it
		/// recovers from /O.
		/// </summary>
		private byte[] transformedKey;
		/// <summary>
		/// keySize / 8 bytes, so 5 bytes for 40 bits and 16 bytes for 128 bits; the per-object keys
		/// and the /U value are built from it.
		/// </summary>
		private byte[] encryptionKey;
		/// <summary>
		/// Held as a long, but only its low 32 bits are hashed or written.
		/// </summary>
		private long permissions;
		/// <summary>
		/// Length of each per-object key, set by RebuildTreeNode and never above 16.
		/// </summary>
		private int objectKeyLength;
		internal Md5Digest captionInstance;

		/// <summary>
		/// Creates new instance of standard security handler.
		/// </summary>
		public PdfStandardSecurityHandler()
		{
			// Only the two lowest bits are clear, so every Enable* permission property reads true
			// on a new handler.
			permissions = 0xFFFFFFFC; // 11111111 11111111 11111111 11111100
			userPassword = null;
			ownerPassword = null;
			keySize = 128;
			encryptMetadata = true;
		}

		/// <summary>
		/// Retrieves or sets value that specifies whether metadata are encrypted.
		/// </summary>
		public bool EncryptMetadata
		{
			get
			{
				return encryptMetadata;
			}
			set
			{
				encryptMetadata = value;
				// Enabling metadata encryption raises the key size to at least 128 bits; disabling
				// it leaves the key size unchanged.
				if (encryptMetadata)
				{
					if (keySize < 128)
					{
						keySize = 128;
					}
				}
			}
		}

		/// <summary>
		/// Retrieves or sets the user password for this security handler.
		/// </summary>
		public string UserPassword
		{
			get
			{
				return userPassword;
			}
			set
			{
				userPassword = value;
				// Recomputed on every set; a null password clears it, so PreparePaddedPasswords
				// then uses the filler alone.
				transformedKey = userPassword == null ? null : Mivoza.Pdf.NetStandard.PdfWinAnsiEncoding.FreePlugin.DetachDatabase(userPassword);
			}
		}

		/// <summary>
		/// Retrieves or sets the owner password for this security handler.
		/// </summary>
		public string OwnerPassword
		{
			get
			{
				return ownerPassword;
			}
			set
			{
				ownerPassword = value;
			}
		}

		/// <summary>
		/// Retrieves or sets size of the encryption key in bits.
		/// </summary>
		public virtual int KeySize
		{
			get
			{
				return keySize;
			}
			set
			{
				// Not validated here; callers divide it by 8 for byte counts, so 40 gives 5 bytes.
				keySize = value;
			}
		}

		/// <summary>
		/// Retrieves or sets value that specifies whether document printing is allowed.
		/// </summary>
		public bool EnablePrint
		{
			get
			{
				// Bits are numbered from 1, so bit 3 is mask 0x04.
				return (permissions & 0x04) == 0x04; // bit 3
			}
			set
			{
				if (value)
				{
					permissions |= 0x04; // bit 3
				}
				else
				{
					// ~0x04 is the int -5, which is sign-extended to a long, so clearing a bit
					// keeps all of the upper bits set.
					permissions &= ~0x04; // bit 3
				}
			}
		}

		/// <summary>
		/// Retrieves or sets value that specifies whether faithful digital copies of a PDF document are allowed.
		/// </summary>
		public bool HighQualityPrint
		{
			get
			{
				return (permissions & 0x0800) == 0x0800; // bit 12
			}
			set
			{
				if (value)
				{
					permissions |= 0x0800; // bit 12
				}
				else
				{
					permissions &= ~0x0800; // bit 12
				}
			}
		}

		/// <summary>
		/// Retrieves or sets value that specifies whether document is allowed to be modified.
		/// </summary>
		public bool EnableDocumentChange
		{
			get
			{
				return (permissions & 0x08) == 0x08; // bit 4
			}
			set
			{
				if (value)
				{
					permissions |= 0x08; // bit 4
				}
				else
				{
					permissions &= ~0x08; // bit 4
				}
			}
		}

		/// <summary>
		/// Retrieves or sets value that specifies whether editing of annotations and fields is allowed. 
		/// </summary>
		public bool EnableAnnotationsAndFieldsEdit
		{
			get
			{
				return (permissions & 0x20) == 0x20; // bit 6
			}
			set
			{
				if (value)
				{
					permissions |= 0x20; // bit 6
				}
				else
				{
					permissions &= ~0x20; // bit 6
				}
			}
		}

		/// <summary>
		/// Retrieves or sets value that specifies whether filling in existing interactive form fields is allowed.
		/// </summary>
		public bool EnableFormsFill
		{
			get
			{
				return (permissions & 0x100) == 0x100; // bit 9
			}
			set
			{
				if (value)
				{
					permissions |= 0x100; // bit 9
				}
				else
				{
					permissions &= ~0x100; // bit 9
				}
			}
		}

		/// <summary>
		/// Retrieves or sets value that specifies whether inserting rotating and deleting pages and creation navigation structures is allowed.
		/// </summary>
		public bool EnableDocumentAssembly
		{
			get
			{
				return (permissions & 0x0400) == 0x0400; // bit 11
			}
			set
			{
				if (value)
				{
					permissions |= 0x0400; // bit 11
				}
				else
				{
					permissions &= ~0x0400; // bit 11
				}
			}
		}

		/// <summary>
		/// Retrieves or sets value that specifies whether content extraction is allowed.
		/// </summary>
		public bool EnableContentExtraction
		{
			get
			{
				return (permissions & 0x10) == 0x10; // bit 5
			}
			set
			{
				if (value)
				{
					permissions |= 0x10; // bit 5
				}
				else
				{
					permissions &= ~0x10; // bit 5
				}
			}
		}

		/// <summary>
		/// Retrieves or sets value that specifies whether content extraction for accessibility is allowed.
		/// </summary>
		public bool EnableContentExtractionForAccessibility
		{
			get
			{
				return (permissions & 0x0200) == 0x0200; // bit 10
			}
			set
			{
				if (value)
				{
					permissions |= 0x0200; // bit 10
				}
				else
				{
					permissions &= ~0x0200; // bit 10
				}
			}
		}

		internal int Revision
		{
			get
			{
				return revision;
			}
			set
			{
				revision = value;
			}
		}

		internal bool SortFunction
		{
			get
			{
				return storedFlag;
			}
			set
			{
				storedFlag = value;
			}
		}

		/// <summary>
		/// Set straight from the /P number on load, which can be negative; only its low four bytes
		/// reach the hash.
		/// </summary>
		internal long Permissions
		{
			get
			{
				return permissions;
			}
			set
			{
				permissions = value;
			}
		}

		/// <summary>
		/// Passing null makes /O be computed from the passwords rather than taken from a file.
		/// </summary>
		internal override void EnableFunction()
		{
			RebuildTreeNode(null);
		}

		/// <summary>
		/// The steps must run in this order: the owner key needs the padded passwords, the
		/// encryption key hashes the owner key, and the user key is encrypted with the encryption
		/// key.
		/// </summary>
		internal virtual void RebuildTreeNode(byte[] loadedOwnerKey)
		{
			captionInstance = new Md5Digest();
			PreparePaddedPasswords();
			ComputeOwnerKey(loadedOwnerKey);
			ComputeEncryptionKey();
			ComputeUserKey();

			if (keySize == 128)
			{
				objectKeyLength = 16;
			}
			else
			{
				// Key bytes plus 5, capped at 16: 40 bits gives 5 + 5 = 10, and 96 bits gives 12 +
				// 5 = 17, which becomes 16.
				objectKeyLength = Math.Min((keySize / 8) + 5, 16);
			}
		}

		private void PreparePaddedPasswords()
		{
			if (transformedKey == null)
			{
				Array.Copy(stanardPadding, 0, ownerKeyEncrypt, 0, 32);
			}
			else
			{
				// Takes at most 32 password bytes; for a 5-character password that encodes to 5
				// bytes, bytes 5 to 31 become the first 27 filler bytes.
				Array.Copy(transformedKey, 0, ownerKeyEncrypt, 0, Math.Min(transformedKey.Length, 32));
				if (transformedKey.Length < 32)
				{
					Array.Copy(stanardPadding, 0, ownerKeyEncrypt, userPassword.Length, 32 - transformedKey.Length);
				}
			}

			byte[] ownerKey32 = ownerPassword == null ? null : Mivoza.Pdf.NetStandard.PdfWinAnsiEncoding.FreePlugin.DetachDatabase(ownerPassword);
			// A null or empty owner password pads to the filler alone.
			if (ownerKey32 == null || ownerKey32.Length == 0)
			{
				Array.Copy(stanardPadding, 0, userKeyEncrypt, 0, 32);
			}
			else
			{
				Array.Copy(ownerKey32, 0, userKeyEncrypt, 0, Math.Min(ownerKey32.Length, 32));
				if (ownerPassword.Length < 32)
				{
					Array.Copy(stanardPadding, 0, userKeyEncrypt, ownerPassword.Length, 32 - ownerPassword.Length);
				}
			}
		}

		private void ComputeEncryptionKey()
		{
			int n = keySize / 8;
			encryptionKey = new byte[n];

			// user key salt (validation and encryption)
			MemoryStream ms = new MemoryStream();

			// The hash input is, in order: the padded user password, /O, P as four little-endian
			// bytes, the document ID if present, and four 0xFF bytes when metadata is not
			// encrypted.
			ms.Write(ownerKeyEncrypt, 0, ownerKeyEncrypt.Length);
			ms.Write(ownerKey, 0, ownerKey.Length);

			// convert permissions to little endian, the int is int32 but we need only 4 bytes
			long lp = Permissions;
			byte[] lb = new byte[4];
			// For example, P = 0xFFFFFFFC gives the bytes FC FF FF FF.
			lb[0] = (byte)lp;
			lb[1] = (byte)(lp >> 8);
			lb[2] = (byte)(lp >> 16);
			lb[3] = (byte)(lp >> 24);
			ms.Write(lb, 0, 4);

			if (documentID != null)
			{
				ms.Write(documentID, 0, documentID.Length);
			}

			if (!encryptMetadata)
			{
				ms.WriteByte(0xFF);
				ms.WriteByte(0xFF);
				ms.WriteByte(0xFF);
				ms.WriteByte(0xFF);
			}

			byte[] k = captionInstance.RegisterPane(ms.ToArray());

			// In this condition, 40-bit keys with a revision other than 3 take the short path, and
			// every other case re-hashes the first n bytes 50 more times.
			if (keySize != 40 || revision == 3)
			{
				// extend key to specified length of n through hashing
				for (int t = 0; t < 50; t++)
				{
					k = captionInstance.RegisterPane(k, 0, n);
					captionInstance.OpenDialog();
				}
			}

			Array.Copy(k, 0, encryptionKey, 0, encryptionKey.Length);
		}

		private void ComputeOwnerKey(byte[] loadedOwnerKey)
		{
			// A non-null loaded /O skips computation so that validation checks against the file's
			// own value.
			if (loadedOwnerKey == null)
			{
				byte[] k = captionInstance.RegisterPane(userKeyEncrypt);
				int i;

				if (keySize != 40 || revision == 3)
				{
					for (i = 0; i < 50; i++)
					{
						// iterate md5 50 more times
						k = captionInstance.RegisterPane(k);
					}
				}

				// to encrypt /O key we use user key
				byte[] key = new byte[keySize / 8];
				// The first keySize / 8 bytes of the hash become the RC4 key that encrypts the
				// padded user password into ownerKey.
				Array.Copy(k, 0, key, 0, key.Length);
				SetupRC4(key, 0, key.Length);
				EncryptRC4(ownerKeyEncrypt, 0, ownerKey.Length, ownerKey);

				if (keySize != 40 || revision == 3)
				{
					// for revision 3 we compute /O key 20 times more
					for (i = 1; i < 20; i++)
					{
						// Pass i, for i from 1 to 19, XORs every key byte with i and re-encrypts
						// ownerKey in place; UnregisterActivity undoes these passes in reverse
						// order.
						for (int j = 0; j < key.Length; j++)
						{
							key[j] = (byte)(k[j] ^ i);
						}
						SetupRC4(key, 0, key.Length);
						EncryptRC4(ownerKey, 0, ownerKey.Length, ownerKey);
					}
				}
			}
			else
			{
				// "/O" key was loaded from pdf file
				Array.Copy(loadedOwnerKey, 0, ownerKey, 0, ownerKey.Length);
			}
		}

		private void ComputeUserKey()
		{
			byte[] k;
			// The extended path hashes the filler plus the document ID, RC4-encrypts 16 bytes of
			// the hash with the encryption key, and then does 19 more passes with XORed keys.
			if (keySize != 40 || revision == 3)
			{
				MemoryStream ms = new MemoryStream();

				ms.Write(stanardPadding, 0, stanardPadding.Length);
				if (documentID != null)
				{
					ms.Write(documentID, 0, documentID.Length);
				}
				k = captionInstance.RegisterPane(ms.ToArray());

				Array.Copy(k, 0, userKey, 0, 16);
				// to encrypt /U key we use encryption key
				SetupRC4(encryptionKey, 0, encryptionKey.Length);
				EncryptRC4(userKey, 0, userKey.Length, userKey);

				for (int i = 1; i < 20; i++)
				{
					// for revision 3 we compute /U key 20 times more
					for (int j = 0; j < encryptionKey.Length; j++)
					{
						// k is reused as a scratch buffer for the XORed key; only its first
						// encryptionKey.Length bytes are set and used.
						k[j] = (byte)(encryptionKey[j] ^ i);
					}
					SetupRC4(k, 0, encryptionKey.Length);
					EncryptRC4(userKey, 0, 16, userKey);
				}

				// and finally, shove randommness to last 16 bytes of /U key
				Random rand = new Random();
				// The random tail makes /U differ between runs, which is why SearchDeployment
				// compares only 16 bytes on this path.
				for (int i = 16; i < 32; i++)
				{
					userKey[i] = (byte)rand.Next(256);
				}
			}
			else
			{
				// revision 2
				SetupRC4(encryptionKey, 0, encryptionKey.Length);
				// The short path encrypts the whole filler, giving all 32 bytes of /U.
				EncryptRC4(stanardPadding, 0, stanardPadding.Length, userKey);
			}
		}

		/// <summary>
		/// Needs RebuildTreeNode to run first. The key is built from encryptionKey, the low three
		/// little-endian bytes of the object number, the low two bytes of the generation, and an
		/// optional salt, all hashed and cut to objectKeyLength. For example, object 0x012345 with
		/// generation 0 adds the bytes 45 23 01 00 00.
		/// </summary>
		protected byte[] GetObjectEncryptionKey(int objectID, int generationNumber, byte[] salt)
		{
			byte[] extendedKey = new byte[5];
			extendedKey[0] = (byte)objectID;
			extendedKey[1] = (byte)(objectID >> 8);
			extendedKey[2] = (byte)(objectID >> 16);
			extendedKey[3] = (byte)generationNumber;
			extendedKey[4] = (byte)(generationNumber >> 8);

			MemoryStream ms = new MemoryStream();
			ms.Write(encryptionKey, 0, encryptionKey.Length);
			ms.Write(extendedKey, 0, extendedKey.Length);
			if (salt != null)
			{
				ms.Write(salt, 0, salt.Length);
			}
			byte[] hash = captionInstance.RegisterPane(ms.ToArray());

			byte[] ret = new byte[objectKeyLength];
			Array.Copy(hash, 0, ret, 0, objectKeyLength);
			return ret; // truncate
		}

		protected void SetupRC4(byte[] key, int offset, int length)
		{
			// q1 walks the key cyclically; a length of 0 makes the modulo throw
			// DivideByZeroException.
			int q1 = 0; // Index #1 into the key stream.
			int q2 = 0;

			// Initialize state vector to identity permutation.
			for (int x = 0; x < 256; x++)
			{
				stateRC4[x] = (byte)x;
			}

			// Create output permutation by key stream.
			for (int x = 0; x < 256; x++)
			{
				// Key schedule: q2 += S[x] + key[q1], then S[x] and S[q2] are swapped.
				q2 = ((key[q1 + offset] + stateRC4[x] + q2) & 255);
				byte temp = stateRC4[x];
				stateRC4[x] = stateRC4[q2];
				stateRC4[q2] = temp;
				q1 = (q1 + 1) % length;
			}
		}

		protected void EncryptRC4(byte[] dataIn, int offset, int length, byte[] dataOut)
		{
			// length becomes an end index; output is written from dataOut[0], so the same array
			// can be both input and output when offset is 0, as the in-place calls here do.
			length += offset;
			int q1 = 0;
			int q2 = 0;

			for (int x = offset; x < length; x++)
			{
				// The indexes restart at 0 on each call, but the permutation keeps its changes
				// from earlier calls.
				q1 = ((q1 + 1) & 255);
				q2 = ((stateRC4[q1] + q2) & 255);
				byte temp = stateRC4[q1];
				stateRC4[q1] = stateRC4[q2];
				stateRC4[q2] = temp;
				dataOut[x - offset] = (byte)(dataIn[x] ^ stateRC4[(stateRC4[q1] + stateRC4[q2]) & 255]);
			}
		}

		/// <summary>
		/// Returns true when the user password reproduces /U. For 256-bit keys, bytes 32 to 39 of
		/// /U are the validation salt. The SaslPrep-prepared UTF-8 password is cut to 127 bytes and
		/// hashed with that salt by SHA-256, and revision 6 then also runs ComputeStrongHash. The
		/// result is compared with the first 32 bytes.
		/// </summary>
		internal bool SearchDeployment(byte[] userKeyValue, byte[] ownerKeyValue)
		{
			bool valid = true;
			if (keySize == 256)
			{
				byte[] vs = new byte[8];
				byte[] ks = new byte[8];
				Array.Copy(userKeyValue, 32, vs, 0, 8);
				Array.Copy(userKeyValue, 40, ks, 0, 8);

				string password = (userPassword ?? "");
				string password16 = Mivoza.Pdf.NetStandard.SaslPrep.Prepare(password);
				byte[] bytes = Encoding.UTF8.GetBytes(password16);
				// For example, a password of 200 bytes uses only its first 127 bytes.
				int count = bytes.Length > 127 ? 127 : bytes.Length;
				byte[] key = new byte[count + 8];
				Array.Copy(bytes, 0, key, 0, count);
				Array.Copy(vs, 0, key, count, 8);
				Mivoza.Pdf.NetStandard.Sha256Digest sha256 = new Mivoza.Pdf.NetStandard.Sha256Digest();
				byte[] uk = sha256.ComputeHash(key);

				if (revision == 6)
				{
					if (count < bytes.Length)
					{
						// truncate
						byte[] nb = new byte[count];
						System.Buffer.BlockCopy(bytes, 0, nb, 0, count);
						bytes = nb;
					}

					uk = ComputeStrongHash(bytes, uk, null);
				}

				for (int i = 0; i < 32; i++)
				{
					if (userKeyValue[i] != uk[i])
					{
						valid = false;
						break;
					}
				}
			}
			else
			{

				// Rebuilds every key using the file's /O, then compares 16 bytes on the extended
				// path (the rest is random) or all 32 bytes otherwise.
				RebuildTreeNode(ownerKeyValue);

				int count = keySize != 40 || revision == 3 ? 16 : 32;
				for (int i = 0; i < count; i++)
				{
					if (userKeyValue[i] != userKey[i])
					{
						valid = false;
						break;
					}
				}
			}

			return valid;
		}

		/// <summary>
		/// Returns true when the password is the owner password. For 256-bit keys it hashes the
		/// password, the /O validation salt and 48 bytes of /U, and compares the result with /O.
		/// For the other key sizes it decrypts /O to recover the user password bytes and hands them
		/// to SearchDeployment.
		/// </summary>
		internal bool UnregisterActivity(byte[] userKeyValue, byte[] ownerKeyValue)
		{
			if (keySize == 256)
			{
				byte[] vs = new byte[8];
				byte[] ks = new byte[8];
				Array.Copy(ownerKeyValue, 32, vs, 0, 8);
				Array.Copy(ownerKeyValue, 40, ks, 0, 8);

				string password = (ownerPassword ?? "");
				string password16 = Mivoza.Pdf.NetStandard.SaslPrep.Prepare(password);

				byte[] bytes = Encoding.UTF8.GetBytes(password16);
				int count = bytes.Length > 127 ? 127 : bytes.Length;
				byte[] key = new byte[count + 8 + 48];
				Array.Copy(bytes, 0, key, 0, count);
				Array.Copy(vs, 0, key, count, 8);
				// TestNetwork has already required /U to have at least 48 bytes when the key is
				// 256 bits.
				Array.Copy(userKeyValue, 0, key, count + 8, 48);

				Mivoza.Pdf.NetStandard.Sha256Digest sha256 = new Mivoza.Pdf.NetStandard.Sha256Digest();
				byte[] uk = sha256.ComputeHash(key);

				if (revision == 6)
				{
					if (userKeyValue.Length > 48)
					{
						// truncate
						byte[] nvb = new byte[48];
						System.Buffer.BlockCopy(userKeyValue, 0, nvb, 0, 48);
						userKeyValue = nvb;
					}

					if (count < bytes.Length)
					{
						// truncate
						byte[] nb = new byte[count];
						System.Buffer.BlockCopy(bytes, 0, nb, 0, count);
						bytes = nb;
					}

					uk = ComputeStrongHash(bytes, uk, userKeyValue);
				}

				bool valid = true;
				for (int i = 0; i < 32; i++)
				{
					if (ownerKeyValue[i] != uk[i])
					{
						valid = false;
						break;
					}
				}

				return valid;
			}

			// Uses the same padded-owner-password derivation as ComputeOwnerKey to get the RC4
			// key.
			captionInstance = new Md5Digest();
			PreparePaddedPasswords();

			byte[] k = captionInstance.RegisterPane(userKeyEncrypt);
			int n;
			if (keySize != 40 || revision == 3)
			{
				for (n = 0; n < 50; n++)
				{
					// iterate md5 50 more times
					k = captionInstance.RegisterPane(k);
				}
			}

			byte[] rc4Key = new byte[keySize / 8];
			Array.Copy(k, 0, rc4Key, 0, rc4Key.Length);
			byte[] ownerKey = new byte[32];
			if (keySize == 40 && revision != 3)
			{
				// revision 2
				SetupRC4(rc4Key, 0, rc4Key.Length);
				EncryptRC4(ownerKeyValue, 0, ownerKey.Length, ownerKey);
			}
			else
			{
				// revision 3
				Array.Copy(ownerKeyValue, 0, ownerKey, 0, ownerKey.Length);
				// Counting from 19 down to 0 undoes passes 19 to 1 first; pass 0 uses k XOR 0,
				// which is the first RC4 key, so the result is the padded user password.
				for (n = 19; n >= 0; n--)
				{
					for (int j = 0; j < rc4Key.Length; j++)
					{
						rc4Key[j] = (byte)(k[j] ^ n);
					}
					SetupRC4(rc4Key, 0, rc4Key.Length);
					EncryptRC4(ownerKey, 0, ownerKey.Length, ownerKey);
				}
			}

			// These 32 bytes become the user password bytes, so SearchDeployment, through
			// RebuildTreeNode, pads nothing and checks them against /U.
			transformedKey = ownerKey;

			return SearchDeployment(userKeyValue, ownerKeyValue);
		}

		/// <summary>
		/// Runs at least 64 rounds. Each round repeats password, k and u 64 times, encrypts that
		/// with AES-CBC set up from bytes 0 to 15 and 16 to 31 of k, and hashes the output to get
		/// the next k. The hash is SHA-256, SHA-384 or SHA-512, chosen by the first 16 output bytes
		/// mod 3. The result is cut to 32 bytes.
		/// </summary>
		protected byte[] ComputeStrongHash(byte[] password, byte[] k, byte[] u)
		{
			Mivoza.Pdf.NetStandard.Sha2Digest[] algorithms = new Mivoza.Pdf.NetStandard.Sha2Digest[3];
			algorithms[0] = new Mivoza.Pdf.NetStandard.Sha256Digest();
			algorithms[1] = new Mivoza.Pdf.NetStandard.Sha384Or512Digest(384);
			algorithms[2] = new Mivoza.Pdf.NetStandard.Sha384Or512Digest(512);
			byte[] round = new byte[65536];

			byte[] k1 = new byte[16];
			byte[] e = new byte[16];

			int bound = 0;

			int reset = 1;

			byte[] tail = new byte[65536];

			// After round 63, the loop keeps going while i - 32 is less than the last encrypted
			// byte. For example, at i = 64 a last byte of 40 continues the loop, since 32 < 40. At
			// i = 0, reset is 1, but i < 64 decides the test.
			for (int i = 0; i < 64 || (i - 32) < tail[reset - 1]; i++)
			{
				bound = 0;

				// round
				for (int j = 0; j < 64; j++)
				{
					System.Buffer.BlockCopy(password, 0, round, bound, password.Length);
					bound += password.Length;
					System.Buffer.BlockCopy(k, 0, round, bound, k.Length);
					bound += k.Length;
					if (u != null)
					{
						System.Buffer.BlockCopy(u, 0, round, bound, u.Length);
						bound += u.Length;
					}
				}

				// The round length is 64 times the combined input length, so it is always a
				// multiple of 16. For example, a 10-byte password plus a 32-byte k gives 42 × 64 =
				// 2688 bytes.
				reset = bound;
				System.Buffer.BlockCopy(k, 0, k1, 0, 16);
				System.Buffer.BlockCopy(k, 16, e, 0, 16);

				Mivoza.Pdf.NetStandard.AesCbcCipher aes = new Mivoza.Pdf.NetStandard.AesCbcCipher();
				aes.Init(true, e, k1);

				bound = 0;

				for (; bound < reset; bound += 16)
				{
					int i1 = aes.ProcessBlock(round, bound, tail, bound);
				}

				#region compute mod 3
				// Because 256 ≡ 1 (mod 3), the 16-byte big-endian number mod 3 equals the sum of
				// its bytes mod 3, which this loop keeps reduced as it adds.
				int mod3 = 0;
				for (int n = 0; n < 16; n++)
				{
					unchecked
					{
						mod3 = mod3 % 3;
						mod3 += tail[n] % 3;
						mod3 = mod3 % 3;
					}
				}
				#endregion

				k = algorithms[mod3].ComputeHash(tail, 0, reset);
			}

			// SHA-384 and SHA-512 give longer digests, so k is cut back to 32 bytes.
			if (k.Length > 32)
			{
				byte[] nk = new byte[32];
				System.Buffer.BlockCopy(k, 0, nk, 0, 32);
				k = nk;
			}

			return k;
		}

		internal override byte[] Encrypt(byte[] data, int objectNumber, int generationNumber)
		{
			return data;
		}

		internal override byte[] Decrypt(byte[] data, int objectNumber, int generationNumber)
		{
			return data;
		}

		internal override Stream Encrypt(Stream data, int objectNumber, int generationNumber)
		{
			return null;
		}

		internal override Stream Decrypt(Stream data, int objectNumber, int generationNumber)
		{
			return null;
		}

		/// <summary>
		/// P is cast to int, so the default 0xFFFFFFFC is written as -4.
		/// </summary>
		internal override PdfCosDictionaryContainer CreateEncryptDictionary()
		{
			PdfCosDictionaryContainer ret = new PdfCosDictionaryContainer();
			ret[PdfNames.Filter] = PdfNames.Standard;
			ret[PdfNames.Length] = new PdfCosNumber(keySize);
			ret[PdfNames.O] = new PdfCosString(ownerKey);
			ret[PdfNames.U] = new PdfCosString(userKey);
			ret[PdfNames.P] = new PdfCosNumber((int)Permissions);
			return ret;
		}

		/// <summary>
		/// A null dictionary gives a handler with no security. Otherwise the password is tried as
		/// the user password and then as the owner password, and PdfInvalidPasswordException is
		/// thrown if both fail. Here vs holds /U and ks holds /O.
		/// </summary>
		internal static PdfSecurityHandler CloseSolution(PdfCosDictionary encryptDictionary, byte[] documentId, string password)
		{
			if (encryptDictionary == null)
			{
				return new Mivoza.Pdf.NetStandard.PdfNullSecurityHandler();
			}

			byte[] vs;
			byte[] ks;
			byte[] enc;
			byte[] tec;
			byte[] enc2;

			PdfStandardSecurityHandler ssh = TestNetwork(encryptDictionary, documentId, password,
				out vs, out ks, out enc, out tec, out enc2);

			// ok records whether the user password matched, and FreeDevice is told this for
			// 256-bit keys.
			bool ok = ssh.SearchDeployment(vs, ks);
			if (!ok)
			{
				if (!ssh.UnregisterActivity(vs, ks))
				{
					throw new Mivoza.Pdf.Core.Exceptions.PdfInvalidPasswordException("Can not decrypt pdf file. Invalid password.");
				}
			}

			if (ssh.KeySize == 256)
			{
				(ssh as PdfAesSecurityHandler).FreeDevice(ok, vs, enc, ks, tec, enc2);
			}

			return ssh;
		}

		/// <summary>
		/// Accepts only the Standard filter and the V/R pairs listed below, checks the key length
		/// and the /U and /O lengths, and returns an RC4 or AES handler set up with the password,
		/// permissions and document ID.
		/// </summary>
		internal static PdfStandardSecurityHandler TestNetwork(PdfCosDictionary encryptDictionary, byte[] documentId, string password,
			out byte[] userKeyValue, out byte[] ownerKeyValue, out byte[] userEncryptionKey, out byte[] ownerEncryptionKey, out byte[] permsValue
			)
		{
			var filter = encryptDictionary.GetKeyValueAsString(PdfNames.Filter, "");
			if (filter != PdfNames.Standard)
			{
				throw new PdfEncryptionException("Unknown encryption filter.");
			}
			int v = (int)encryptDictionary.GetKeyValueAsInt(PdfNames.V, -1);
			int r = (int)encryptDictionary.GetKeyValueAsInt(PdfNames.R, -1);

			if (!((v == 1 && r == 2) || (v == 1 && r == 3) || (v == 2 && r == 3) || (v == 2 && r == 2) ||
				(v == 5 && r == 5) || (v == 5 && r == 6) || (v == 4 && r == 4)))
			{
				throw new PdfEncryptionException("Unknown encryption algorithm.");
			}

			long p = (long)encryptDictionary.GetKeyValueAsNumber(PdfNames.P, -1d);
			int length = (int)encryptDictionary.GetKeyValueAsInt(PdfNames.Length, -1);
			// V = 1 forces 40 bits whatever /Length says. Otherwise a missing /Length gives -1 and
			// is rejected; 128 and 256 pass, and 192 is rejected.
			int keyBits = v == 1 ? 40 : length;
			if (keyBits != 256 && (keyBits < 40 || keyBits > 128))
			{
				throw new PdfEncryptionException("Unsupported encryption key length.");
			}
			// 256-bit keys need 48 bytes, which covers the 32-byte hash plus the two 8-byte salts
			// at offsets 32 and 40.
			int keyValueLength = keyBits == 256 ? 48 : 32;

			userKeyValue = encryptDictionary.GetKeyValueAsBytes(PdfNames.U, null);
			if (userKeyValue == null)
			{
				throw new PdfEncryptionException("/U key is mising.");
			}
			if (userKeyValue.Length < keyValueLength)
			{
				throw new PdfEncryptionException("/U key is too short.");
			}

			ownerKeyValue = encryptDictionary.GetKeyValueAsBytes(PdfNames.O, null);
			if (ownerKeyValue == null)
			{
				throw new PdfEncryptionException("/O key is missing.");
			}
			if (ownerKeyValue.Length < keyValueLength)
			{
				throw new PdfEncryptionException("/O key is too short.");
			}
			userEncryptionKey = encryptDictionary.GetKeyValueAsBytes("/UE", null);
			ownerEncryptionKey = encryptDictionary.GetKeyValueAsBytes("/OE", null);
			permsValue = encryptDictionary.GetKeyValueAsBytes("/Perms", null);
			PdfStandardSecurityHandler shandler = null;
			// AES-capable versions pick the handler from the crypt filter named by StmF: AESV2 or
			// AESV3 gives AES, and any other CFM gives RC4. If no filter is found, the choice
			// falls back to V.
			if ((v == 4 && r == 4) || (v == 5 && r == 6) || (v == 5 && r == 5)) // aes
			{
				string sm = encryptDictionary.GetKeyValueAsString(PdfNames.StmF, "");
				PdfCosDictionary cf = encryptDictionary[PdfNames.CF] as PdfCosDictionary;
				if (cf != null)
				{
					PdfCosDictionary sm2 = cf[sm] as PdfCosDictionary;
					if (sm2 != null)
					{
						string name = sm2.GetKeyValueAsString(PdfNames.CFM, "");
						if (name == PdfNames.AESV2 || name == PdfNames.AESV3)
						{
							shandler = new PdfAesSecurityHandler();
							if (r == 6)
							{
								(shandler as PdfAesSecurityHandler).UseEnhancedPasswordValidation = true;
							}
						}
						else
						{
							shandler = new PdfRc4SecurityHandler();
						}
					}
				}
				if (shandler == null)
				{
					shandler = v == 5 ? (PdfStandardSecurityHandler)new PdfAesSecurityHandler() { UseEnhancedPasswordValidation = r == 6 } : new PdfRc4SecurityHandler();
				}
				// Set before KeySize, so the 128-bit raise in the EncryptMetadata setter is then
				// overwritten by the KeySize set below.
				shandler.EncryptMetadata = encryptDictionary.GetKeyValueAsBool(PdfNames.EncryptMetadata, true);
			}
			else
			{
				shandler = new PdfRc4SecurityHandler();
			}

			shandler.Permissions = p;
			shandler.Revision = r;
			// The same password is stored as both user and owner password, because CloseSolution
			// tries it in both roles.
			shandler.UserPassword = password;
			shandler.OwnerPassword = password;
			shandler.DocumentID = documentId;

			if (v == 1)
			{
				shandler.KeySize = 40;
			}
			else
			{
				shandler.KeySize = length;
			}

			return shandler;
		}

	}
}
