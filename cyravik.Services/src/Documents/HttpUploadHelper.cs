/*
 * Streams the first file part of a multipart/form-data request body into a temporary file without
 * holding the whole body in memory. PerformUpload takes the boundary from the Content-Type header
 * and hands the request stream to StoreUploadedFile. That method scans a 1 MB buffer for the
 * boundary and skips the part's header lines, reading the file name from them. It then copies
 * bytes to the temp file up to the next boundary and hashes the file with MD5. IndexOf is the byte
 * search behind every boundary lookup.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

using cyravik.Services.Helper;

using ServiceStack.Text;

namespace cyravik.Services.Documents
{
    internal class HttpUploadHelper
    {

        internal string PerformUpload( HttpListenerContext context, out string fileHash, out string fileExtension)
        {
            string boundary = GetBoundary(context.Request.ContentType);

            Encoding enc = context.Request.ContentEncoding;
            // On success the temp file is not deleted here; its path, hash and extension go back
            // to the caller.
            string tempFile = StoreUploadedFile(context.Request.InputStream, boundary, enc, out fileHash, out fileExtension);
            return tempFile;
        }


        private static string GetBoundary(string contentType)
        {
            // Example: "multipart/form-data; boundary=abc" splits to " boundary=abc", then to
            // "abc", giving "--abc". The boundary has to be the first parameter after the media
            // type, and a quoted value keeps its quotes.
            return "--" + contentType.Split(';')[1].Split('=')[1];
        }

        private string StoreUploadedFile(
            Stream docStream,
            string boundary,
            Encoding encoding, out string fileHash, out string fileExtension)
        {
            byte[] boundaryBytes = encoding.GetBytes(boundary);

            int boundaryLen = boundaryBytes.Length;

            int bufferLen = 1024 * 1024; // 1 MB
            byte[] buffer = new byte[bufferLen];

            int len = docStream.Read(buffer, 0, bufferLen);

            int startPos = -1;
            Exception ex = null;

            #region Find first record separator

            while (true)
            {
                if (len == 0)
                {
                    throw new ApplicationException("Cannot perform file upload. Start boundary not found.");
                }

                startPos = IndexOf(buffer, len, boundaryBytes);

                if (startPos >= 0)
                {
                    break;
                }
                else
                {
                    // No match: the last boundaryLen bytes move to the front so that a boundary
                    // cut in two by a read is still found, and the next read fills the rest. With
                    // a 40-byte boundary, 40 bytes are kept and up to 1,048,536 are read.
                    Array.Copy(buffer, len - boundaryLen, buffer, 0, boundaryLen);
                    int read = docStream.Read(buffer, boundaryLen, bufferLen - boundaryLen);
                    len = read == 0 ? 0 : read + boundaryLen;
                }
            }

            #endregion

            #region Find RecordStart

            int contentIdentifierStart = startPos;


            // Four line ends are passed from the boundary start. With a boundary line, a
            // Content-Disposition line, a Content-Type line and the empty line, startPos then sits
            // on the first content byte; a part with a different number of header lines shifts
            // that position.
            for (int i = 0; i < 4; i++)
            {
                while (true)
                {
                    if (len == 0)
                    {
                        throw new ApplicationException("Cannot perform file upload. Preamble of file stream not found.");
                    }

                    // Searches only the bytes read so far, from startPos.
                    int nlPos = Array.IndexOf(buffer, encoding.GetBytes("\n")[0], startPos, len - startPos);

                    if (nlPos >= 0)
                    {
                        startPos = nlPos + 1;
                        break;
                    }
                    else
                    {
                        // No line end yet: more of the stream is appended behind the bytes already
                        // held, so startPos stays valid.
                        int read = docStream.Read(buffer, len, bufferLen - len);
                        len = read == 0 ? 0 : len + read;
                    }
                }
            }

            #endregion

            int contentIdentifierEnd = startPos;
            // The header block, from the boundary to the content start, is decoded as UTF-8 and
            // split on Environment.NewLine.
            string docStreamIdentifier = Encoding.UTF8.GetString(buffer, contentIdentifierStart, contentIdentifierEnd - contentIdentifierStart);

            string[] identifier =
                docStreamIdentifier.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);


            string orgFileName = null;
            fileExtension = null;
            foreach (string line in identifier)
            {
                if (line.ToUpper().StartsWith("CONTENT-DISPOSITION:"))
                {

                    // Example: a line containing filename="report.v2.pdf"; captures report.v2.pdf
                    // and sets fileExtension to ".pdf". Dots are trimmed first, so a name like
                    // ".htaccess" gives an empty extension rather than the whole name.
                    Regex orgFilename = new Regex("filename=\"?(?<filename>[^;\"]+)[;\"\\s]");
                    Match matches = orgFilename.Match(line);

                    if (matches.Success)
                    {
                        orgFileName = matches.Groups["filename"].Value;
                        fileExtension = Path.GetExtension(orgFileName.Trim('.'));
                    }
                }

            }

            // Content bytes move to the buffer start so the copy loop below searches from index 0.
            Array.Copy(buffer, startPos, buffer, 0, len - startPos);
            len = len - startPos;

            if (string.IsNullOrEmpty(orgFileName))
            {
                orgFileName = "upload.bin";
            }

            string tempFile = Path.GetTempFileName();

            using (FileStream fs = new FileStream(tempFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            {
                try
                {
                    while (true)
                    {
                        // Each pass searches only the bytes held so far.
                        int endPos = IndexOf(buffer, len, boundaryBytes);
                        if (endPos >= 0)
                        {
                            // When the boundary is at index 0, no content bytes remain to be
                            // written.
                            if (endPos > 0)
                            {
                                // Abzüglich newline
                                fs.Write(buffer, 0, endPos - 2);
                            }
                            break;
                        }
                        else if (len > boundaryLen)
                        {
                            // write maximum of 1 MB
                            fs.Write(buffer, 0, len - boundaryLen);

                            // The last boundaryLen bytes were not written. They stay at the front
                            // in case a boundary starts among them, and the next read is appended
                            // behind them.
                            Array.Copy(buffer, len - boundaryLen, buffer, 0, boundaryLen);
                            len = docStream.Read(buffer, boundaryLen, bufferLen - boundaryLen) + boundaryLen;
                        }
                        else
                        {
                            // A short read (the request body arrives in pieces) left no more than
                            // a boundary's length: read on behind it; only the end of the stream
                            // means the boundary is missing.
                            int read = docStream.Read(buffer, len, bufferLen - len);
                            if (read == 0)
                            {
                                throw new ApplicationException("Cannot perform file upload. End boundary not found.");
                            }
                            len += read;
                        }
                    }

                    fs.Position = 0;
                    // The hash is taken over the file as written, after rewinding it.
                    fileHash = CryptoHelper.GetMD5HashFromStream(fs);



                }
                catch (Exception ex2)
                {
                    // The error is kept and the out values are cleared. The file is closed first,
                    // then deleted, and the error is thrown again below. Errors thrown before this
                    // try, such as a missing start boundary, occur before any temp file exists and
                    // are not wrapped.
                    ex = ex2;
                    fileHash = null;
                    fileExtension = null;
                }
                finally
                {
                    fs.Close();
                }
            }

            // On failure the temp file is deleted and the error is thrown again.
            if (ex != null)
            {
                if (File.Exists(tempFile))
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch (Exception ex2)
                    {
                        throw new ApplicationException("Could not delete temp file '" + tempFile + "' after upload error. Details:", ex2);
                    }
                }

                throw new ApplicationException("Cannot perform file upload. Details:", ex);
            }

            return tempFile;
        }
        
        private static int IndexOf(byte[] buffer, int len, byte[] boundaryBytes)
        {
            // Plain byte-by-byte search over the first len bytes. It returns the first match index
            // or -1, and returns -1 at once when len is shorter than the pattern.
            for (int i = 0; i <= len - boundaryBytes.Length; i++)
            {
                bool match = true;
                for (int j = 0; j < boundaryBytes.Length && match; j++)
                {
                    match = buffer[i + j] == boundaryBytes[j];
                }

                if (match)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
