using System;
using System.IO;
using System.Linq;
using cyravik.Data.Crypt;
using cyravik.Data.Dal;
using Xunit;

public class AesFileEncryptionTests
{
    [Fact]
    public void EncryptedVersionFileReadsBackThroughTheDecryptStream()
    {
        string dir = Path.Combine(Path.GetTempPath(), "cyravik-aes-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            // A fixed 32-byte key, so the same version decrypts what it encrypted.
            var version = new Versions { Versionid = 12, Object = 345, Usercreated = 6, Cryptkey = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray() };
            // Not a multiple of the 16-byte block, so the last partial block is covered too.
            byte[] content = Enumerable.Range(0, 100003).Select(i => (byte)(i * 7)).ToArray();
            string plain = Path.Combine(dir, "doc.bin"), stored = Path.Combine(dir, "doc.enc");
            File.WriteAllBytes(plain, content);

            AesFileEncryption.AesEncryptFile(version, plain, stored);

            // 4 bytes iteration count and 32 bytes salt precede the encrypted content.
            byte[] encrypted = File.ReadAllBytes(stored);
            // Only the 36 header bytes are added. The encrypted body keeps the plain length, so no
            // padding is added even for the partial last block.
            Assert.Equal(content.Length + 36, encrypted.Length);
            // The body must differ from the plain bytes at the same positions.
            Assert.NotEqual(content.Take(64), encrypted.Skip(36).Take(64));
            using (var decrypted = AesFileEncryption.GetAesDecryptStream(version, stored))
            using (var copy = new MemoryStream())
            {
                decrypted.CopyTo(copy);
                Assert.Equal(content, copy.ToArray());
            }
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ShorterFileEncryptedOverAnOldOneReadsBackWithoutItsTail()
    {
        string dir = Path.Combine(Path.GetTempPath(), "cyravik-aes-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            var version = new Versions { Versionid = 13, Object = 345, Usercreated = 6, Cryptkey = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray() };
            string plain = Path.Combine(dir, "doc.bin"), stored = Path.Combine(dir, "doc.enc");
            // The first, longer file leaves 5000 bytes at the target.
            File.WriteAllBytes(plain, new byte[5000]);
            AesFileEncryption.AesEncryptFile(version, plain, stored);
            byte[] content = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(plain, content);

            // Encrypting over the old file must truncate it: decrypting yields exactly the 1000
            // new bytes and no leftover tail.
            AesFileEncryption.AesEncryptFile(version, plain, stored);

            using (var decrypted = AesFileEncryption.GetAesDecryptStream(version, stored))
            using (var copy = new MemoryStream())
            {
                decrypted.CopyTo(copy);
                Assert.Equal(content, copy.ToArray());
            }
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
