/*
 * Reads and writes the extracted full text of a document version, kept either in a database column
 * or in a file under the version's Server and Path folder. Crypttype selects plain UTF-8 (0) or an
 * AES-encrypted file (1) handled by AesFileEncryption. Writing stores the file name and an MD5
 * hash on the Versions entity; clearing the text deletes the file and resets both fields.
 */
using cyravik.Data.Crypt;
using cyravik.Data.Dal;
using NHibernate;
using System;
using System.IO;
using System.Text;

namespace cyravik.Services.Helper
{
    public class FulltextHelper
    {
        protected static log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

        /// <summary>
        /// Returns null for no file name, a missing file, an unhandled Crypttype, or an
        /// ArgumentOutOfRangeException while decrypting; other exceptions propagate.
        /// </summary>
        internal static string ReadFulltextFromFile(ISession session, Versions v)
        {
            string retVal = null;

            if (!string.IsNullOrEmpty(v.Fulltextfilename))
            {
                // The marker "B" (any case) means the text is not a file and is read from the
                // versions table column instead.
                if (v.Fulltextfilename.Equals("B", StringComparison.CurrentCultureIgnoreCase))
                {
                    var query = session.CreateSQLQuery("SELECT fulltextcontent from dwadmin.versions where versionid=:vid");
                    query.SetInt32("vid", v.Versionid);
                    retVal = query.UniqueResult<string>();
                }
                else
                {
                    // Files live at Server\Path\Fulltextfilename, the same location
                    // WriteFulltextToFile builds.
                    var filename = Path.Combine(Path.Combine(v.Server, v.Path), v.Fulltextfilename);
                    if (File.Exists(filename))
                    {
                        if (v.Crypttype == 0)
                        {
                            retVal = File.ReadAllText(filename, Encoding.UTF8);
                        }
                        else if (v.Crypttype == 1)
                        {
                            try
                            {
                                using (Stream decryptedStream = AesFileEncryption.GetAesDecryptStream(v, filename))
                                {
                                    using (StreamReader reader = new StreamReader(decryptedStream))
                                    {
                                        retVal = reader.ReadToEnd();
                                        reader.Close();
                                        decryptedStream.Close();
                                    }
                                }
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                // Only ArgumentOutOfRangeException is caught here; the result
                                // stays null.
                                _log.WarnFormat("VersionID {0}: Could not encrypt full text file {1}", v.Versionid, v.Fulltextfilename);
                            }
                        }
                    }
                    else
                    {
                        _log.WarnFormat("VersionID {0}: Full text file {1} not found", v.Versionid, v.Fulltextfilename);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Only updates the entity's Fulltextfilename and Fulltextfilehash; it does not save the
        /// entity.
        /// </summary>
        internal static void WriteFulltextToFile(ISession session, Versions v, string fullText)
        {
            var path = Path.Combine(v.Server, v.Path);

            if (!string.IsNullOrEmpty(fullText))
            {
                // Plain text goes to "<Versionid>_ft.txt", e.g. version 42 gives 42_ft.txt,
                // overwriting any older file.
                if (v.Crypttype == 0)
                {
                    var filename1 = string.Format("{0}_ft.txt", v.Versionid);
                    var fullfilename1 = Path.Combine(path, filename1);
                    File.WriteAllText(fullfilename1, fullText, Encoding.UTF8);
                    v.Fulltextfilename = filename1;

                    using (FileStream fs = new FileStream(fullfilename1, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        // The hash is taken from the file just written, so it covers the UTF-8
                        // bytes on disk.
                        v.Fulltextfilehash = CryptoHelper.GetMD5HashFromStream(fs);
                        fs.Close();
                    }
                }
                else if (v.Crypttype == 1)
                {
                    var filename1 = string.Format("{0}_ft.aes", v.Versionid);

                    // Plain text is staged in a temp file because encryption works file to file
                    // and the hash is taken from the unencrypted bytes.
                    var fullfilename1 = Path.GetTempFileName();
                    try
                    {
                        File.WriteAllText(fullfilename1, fullText, Encoding.UTF8);
                        using (FileStream fs = new FileStream(fullfilename1, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                        {
                            v.Fulltextfilehash = CryptoHelper.GetMD5HashFromStream(fs);
                            fs.Close();
                        }
                        var fullfilename2 = Path.Combine(path, filename1);
                        // Removes an older encrypted file before encrypting to the same name.
                        if (File.Exists(fullfilename2))
                            File.Delete(fullfilename2);
                        AesFileEncryption.AesEncryptFile(v, fullfilename1, fullfilename2);
                        v.Fulltextfilename = filename1;
                    }
                    finally
                    {
                        // Runs even if hashing or encryption fails, so no plaintext copy stays in
                        // the temp folder.
                        File.Delete(fullfilename1);
                    }
                }
            }
            else
            {
                // Null or empty text removes the stored file and clears name and hash; nothing
                // happens if no file name is set.
                if (!string.IsNullOrEmpty(v.Fulltextfilename))
                {
                    var fullfilename = Path.Combine(path, v.Fulltextfilename);
                    if (File.Exists(fullfilename))
                    {
                        File.Delete(fullfilename);
                    }
                    v.Fulltextfilename = null;
                    v.Fulltextfilehash = null;
                }
            }
        }
    }
}
