using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mivoza.Pdf;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.NetStandard;
using Xunit;

namespace Pdf.Tests
{
    /// <summary>
    /// The standard security handler family: passwords checked against /O and /U, object data
    /// decrypted with the per-object key; SASLprep of AES-256 passwords.
    /// </summary>
    public class SecurityTests
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        /// <summary>
        /// Reads a PDF literal string that starts at the '(' at position start.
        /// </summary>
        private static byte[] LiteralString(byte[] pdf, int start)
        {
            MemoryStream result = new MemoryStream();
            int depth = 0;
            for (int i = start; i < pdf.Length; i++)
            {
                byte c = pdf[i];
                if (c == '\\')
                {
                    byte e = pdf[++i];
                    if (e >= '0' && e <= '7')
                    {
                        int value = 0;
                        int n = 0;
                        while (n < 3 && pdf[i] >= '0' && pdf[i] <= '7')
                        {
                            value = value * 8 + (pdf[i] - '0');
                            i++;
                            n++;
                        }
                        i--;
                        result.WriteByte((byte)value);
                    }
                    else if (e == 'n') result.WriteByte(10);
                    else if (e == 'r') result.WriteByte(13);
                    else if (e == 't') result.WriteByte(9);
                    else if (e == 'b') result.WriteByte(8);
                    else if (e == 'f') result.WriteByte(12);
                    else if (e == '\r' || e == '\n')
                    {
                        if (e == '\r' && pdf[i + 1] == '\n') i++;
                    }
                    else result.WriteByte(e);
                    continue;
                }
                if (c == '(')
                {
                    if (depth++ == 0) continue;
                }
                else if (c == ')')
                {
                    if (--depth == 0) break;
                }
                result.WriteByte(c);
            }
            return result.ToArray();
        }

        private static byte[] Hex(string hex)
        {
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            return data;
        }

        /// <summary>
        /// A file that Ghostscript encrypted (RC4 128-bit, revision 3) opens with the user and
        /// the owner password, is refused with a wrong one, and its page text reads back.
        /// </summary>
        [Fact]
        public void GhostscriptEncryptedFileDecrypts()
        {
            string file = Path.Combine(Path.GetTempPath(), "mivoza-gs-enc-" + Guid.NewGuid().ToString("N") + ".pdf");
            ProcessStartInfo start = new ProcessStartInfo("gs", "-q -dNOPAUSE -dBATCH -sDEVICE=pdfwrite -sOwnerPassword=owner -sUserPassword=user -dEncryptionR=3 -dKeyLength=128 -dPermissions=-4 -dCompressPages=true -o \"" + file + "\" -c \"/Helvetica findfont 24 scalefont setfont 72 700 moveto (Hello Mivoza) show showpage\"");
            start.UseShellExecute = false;
            using (Process gs = Process.Start(start))
            {
                gs.WaitForExit();
            }
            byte[] pdf = File.ReadAllBytes(file);
            File.Delete(file);
            Assert.Throws<PdfInvalidPasswordException>(() => new PdfFixedDocument(new MemoryStream(pdf), "wrong"));
            foreach (string password in new[] { "owner", "user" })
            {
                PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(pdf), password);
                Assert.Contains("Hello Mivoza", new PdfContentExtractor(document.Pages[0]).ExtractText());
            }
        }

        /// <summary>
        /// What a handler encrypts, a handler rebuilt from its /Encrypt dictionary decrypts.
        /// </summary>
        [Theory]
        [InlineData(40)]
        [InlineData(128)]
        [InlineData(256)]
        public void EncryptedDataDecryptsWithEitherPassword(int keySize)
        {
            PdfStandardSecurityHandler writer = keySize == 40 ? (PdfStandardSecurityHandler)new PdfRc4SecurityHandler() : new PdfAesSecurityHandler();
            writer.KeySize = keySize;
            writer.UserPassword = "user";
            writer.OwnerPassword = "owner";
            writer.EnablePrint = false;
            byte[] id = Guid.NewGuid().ToByteArray();
            writer.DocumentID = id;
            writer.EnableFunction();

            byte[] plain = Encoding.ASCII.GetBytes("BT /F1 12 Tf 72 712 Td (secret) Tj ET");
            byte[] encrypted = writer.Encrypt(plain, 7, 0);
            Assert.NotEqual(plain, encrypted);

            PdfCosDictionary dictionary = writer.CreateEncryptDictionary();
            foreach (string password in new string[] { "user", "owner" })
            {
                PdfStandardSecurityHandler reader = (PdfStandardSecurityHandler)PdfStandardSecurityHandler.CloseSolution(dictionary, id, password);
                Assert.Equal(keySize, reader.KeySize);
                Assert.False(reader.EnablePrint);
                Assert.Equal(plain, reader.Decrypt(encrypted, 7, 0));
            }
            Assert.Throws<PdfInvalidPasswordException>(() => PdfStandardSecurityHandler.CloseSolution(dictionary, id, "nobody"));
        }

        /// <summary>
        /// AES-256 passwords are prepared with SASLprep (RFC 4013, section 3 examples).
        /// </summary>
        [Fact]
        public void PasswordsArePreparedWithSaslPrep()
        {
            Assert.Equal("IX", SaslPrep.Prepare("I\u00ADX"));
            Assert.Equal("user", SaslPrep.Prepare("user"));
            Assert.Equal("USER", SaslPrep.Prepare("USER"));
            Assert.Equal("a", SaslPrep.Prepare("\u00AA"));
            Assert.Equal("IX", SaslPrep.Prepare("\u2168"));
            Assert.Equal("a b", SaslPrep.Prepare("a\u00A0b"));
            Assert.Equal("\uAC00", SaslPrep.Prepare("\u1100\u1161"));
            Assert.Throws<ArgumentException>(() => SaslPrep.Prepare("\u0007"));
            Assert.Throws<ArgumentException>(() => SaslPrep.Prepare("\u0627\u0031"));
        }

        /// <summary>
        /// An AES-256 /Encrypt dictionary without /StmF still gives the AES handler.
        /// </summary>
        [Fact]
        public void AesDictionaryWithoutStreamFilterOpens()
        {
            PdfAesSecurityHandler writer = new PdfAesSecurityHandler();
            writer.KeySize = 256;
            writer.UserPassword = "user";
            byte[] id = Guid.NewGuid().ToByteArray();
            writer.DocumentID = id;
            writer.EnableFunction();
            byte[] plain = Encoding.ASCII.GetBytes("(secret)");
            byte[] encrypted = writer.Encrypt(plain, 7, 0);

            PdfCosDictionary dictionary = writer.CreateEncryptDictionary();
            dictionary[PdfNames.StmF] = null;
            PdfStandardSecurityHandler reader = (PdfStandardSecurityHandler)PdfStandardSecurityHandler.CloseSolution(dictionary, id, "user");
            Assert.Equal(256, reader.KeySize);
            Assert.Equal(plain, reader.Decrypt(encrypted, 7, 0));
        }
    }
}
