using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures.Asn1;
using Mivoza.Pdf.NetStandard;
using Xunit;

namespace Pdf.Tests
{
    /// <summary>
    /// The core of Mivoza.Pdf that is in the build: COS objects, writer, stream
    /// filters, document information.
    /// </summary>
    public class CoreTests
    {
        private static string Latin1(byte[] data)
        {
            return Encoding.GetEncoding(28591).GetString(data);
        }

        /// <summary>
        /// A content stream that Ghostscript compressed (zlib) decodes through /FlateDecode.
        /// </summary>
        [Fact]
        public void GhostscriptContentStreamDecodes()
        {
            string file = Path.Combine(Path.GetTempPath(), "mivoza-gs-" + Guid.NewGuid().ToString("N") + ".pdf");
            ProcessStartInfo start = new ProcessStartInfo("gs", "-q -dNOPAUSE -dBATCH -sDEVICE=pdfwrite -o \"" + file + "\" -c \"/Helvetica findfont 24 scalefont setfont 72 700 moveto (Hello Mivoza) show showpage\"");
            start.UseShellExecute = false;
            using (Process gs = Process.Start(start))
            {
                gs.WaitForExit();
            }
            string pdf = Latin1(File.ReadAllBytes(file));
            File.Delete(file);

            int dict = pdf.IndexOf("/Filter /FlateDecode", StringComparison.Ordinal);
            int begin = pdf.IndexOf("stream\n", dict, StringComparison.Ordinal) + "stream\n".Length;
            int end = pdf.IndexOf("endstream", begin, StringComparison.Ordinal);
            byte[] raw = Encoding.GetEncoding(28591).GetBytes(pdf.Substring(begin, end - begin));

            PdfCosStream stream = new PdfCosStream();
            stream[PdfNames.Filter] = PdfNames.FlateDecode;
            stream.InternalStream = new PdfBlockStream(new MemoryStream(raw));

            Assert.Contains("(Hello Mivoza)", Latin1(stream.Stream));
        }

        /// <summary>
        /// Objects are written in PDF syntax: names escaped, strings escaped, numbers without
        /// exponent, indirect objects as references.
        /// </summary>
        [Fact]
        public void ObjectsAreWrittenInPdfSyntax()
        {
            PdfCosDictionaryContainer page = new PdfCosDictionaryContainer();
            PdfCosDictionary dictionary = new PdfCosDictionary();
            dictionary[PdfNames.Type] = PdfNames.Catalog;
            dictionary["/My Key"] = new PdfCosString("a(b)\\c");
            dictionary[PdfNames.Count] = new PdfCosArray(0.5, 3, -0.0000001);
            dictionary[PdfNames.Pages] = page;

            MemoryStream output = new MemoryStream();
            PdfSaveContext context = new PdfSaveContext(1, output, new PdfNullSecurityHandler(), false);
            context.ResizeOffsets(5);
            page.ProcessDrive(context, 5);
            dictionary.Save(context, 0);

            string text = Latin1(output.ToArray());
            Assert.StartsWith("<<", text);
            Assert.Contains("/Type /Catalog", text);
            Assert.Contains("/My#20Key (a\\(b\\)\\\\c)", text);
            Assert.Contains("/Count [0.5 3 0 ]", text);
            Assert.Contains("/Pages 5 0 R", text);
        }

        /// <summary>
        /// A stream saved compressed is zlib data (header, Adler-32) and reads back unchanged.
        /// </summary>
        [Fact]
        public void CompressedStreamReadsBackIdentical()
        {
            byte[] content = Encoding.ASCII.GetBytes(string.Join("\n", new string[200]).Replace("\n", "0 0 m 100 100 l S\n"));
            PdfCosStream stream = new PdfCosStream();
            stream.InternalStream = PdfStreamFilters.Compress(new MemoryStream(content));
            stream[PdfNames.Filter] = PdfNames.FlateDecode;

            MemoryStream output = new MemoryStream();
            PdfSaveContext context = new PdfSaveContext(1, output, new PdfNullSecurityHandler(), false);
            context.ResizeOffsets(1);
            stream.ProcessDrive(context, 1);
            stream.WriteNoCheck(context, 1);

            string text = Latin1(output.ToArray());
            int begin = text.IndexOf("stream\n", StringComparison.Ordinal) + "stream\n".Length;
            int end = text.IndexOf("\nendstream", StringComparison.Ordinal);
            byte[] written = new byte[end - begin];
            Array.Copy(output.ToArray(), begin, written, 0, written.Length);
            Assert.StartsWith("1 0 obj\n<<", text);
            Assert.Contains("/Length " + written.Length, text);

            // zlib header and the Adler-32 of the content in the last four bytes
            Assert.Equal(0x78, written[0]);
            uint a = 1, b = 0;
            foreach (byte x in content)
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            uint adler = ((uint)written[written.Length - 4] << 24) | ((uint)written[written.Length - 3] << 16) | ((uint)written[written.Length - 2] << 8) | written[written.Length - 1];
            Assert.Equal((b << 16) | a, adler);

            PdfCosStream read = new PdfCosStream();
            read[PdfNames.Filter] = PdfNames.FlateDecode;
            read.InternalStream = new PdfBlockStream(new MemoryStream(written));
            Assert.Equal(content, read.Stream);
        }

        /// <summary>
        /// A stream with no bytes is compressed to the zlib data of no bytes: header, a final empty
        /// block, the Adler-32 of nothing.
        /// </summary>
        [Fact]
        public void EmptyStreamCompressesToValidZlibData()
        {
            PdfBlockStream compressed = PdfStreamFilters.Compress(new MemoryStream());
            Assert.Equal(new byte[] { 0x78, 0x9C, 0x03, 0x00, 0x00, 0x00, 0x00, 0x01 }, compressed.ToArray());
        }

        /// <summary>
        /// A custom Info entry is read through CosDictionary with a string key and ToString(),
        /// as the licence readers do; text in UTF-16BE with byte order mark is decoded.
        /// </summary>
        [Fact]
        public void CustomInfoEntryReadsAsText()
        {
            PdfCosDictionaryContainer info = new PdfCosDictionaryContainer();
            byte[] utf16 = new byte[] { 0xFE, 0xFF, 0x00, 0x34, 0x00, 0x32, 0x00, 0xC4 };
            info["/dvLicenseGuid"] = new PdfCosString(PdfTokenConverter.DecodeTextString(utf16, 0, utf16.Length));

            PdfDocumentInformation documentInformation = new PdfDocumentInformation();
            Assert.Null(documentInformation.CosDictionary["/dvLicenseGuid"]);
            documentInformation.CosDictionary["/dvLicenseGuid"] = info["/dvLicenseGuid"];

            Assert.Equal("42\u00C4", documentInformation.CosDictionary["/dvLicenseGuid"].ToString());
            Assert.Equal("", documentInformation.Title);
        }

        /// <summary>
        /// The PNG "Up" predictor of cross-reference streams is undone after inflating.
        /// </summary>
        [Fact]
        public void PngPredictorIsUndone()
        {
            // two rows of 3 bytes, each with filter type 2 (Up)
            byte[] filtered = new byte[] { 2, 1, 0, 16, 2, 0, 1, 1 };
            MemoryStream deflated = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(deflated, CompressionMode.Compress, true))
            {
                deflate.Write(filtered, 0, filtered.Length);
            }

            PdfCosDictionary parms = new PdfCosDictionary();
            parms[PdfNames.Predictor] = new PdfCosNumber(12);
            parms[PdfNames.Columns] = new PdfCosNumber(3);
            PdfCosStream stream = new PdfCosStream();
            stream[PdfNames.Filter] = PdfNames.FlateDecode;
            stream[PdfNames.DecodeParms] = parms;
            stream.InternalStream = new PdfBlockStream(new MemoryStream(deflated.ToArray()));

            Assert.Equal(new byte[] { 1, 0, 16, 1, 1, 17 }, stream.Stream);
        }

        /// <summary>
        /// Two pictures of the same size, colour space and stream length but with other bytes stay
        /// apart when the images of a document are deduplicated.
        /// </summary>
        [Fact]
        public void DeduplicationKeepsDifferentImagesOfSameSize()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfCosStream[] images = new PdfCosStream[2];
            for (int i = 0; i < 2; i++)
            {
                images[i] = new PdfCosStream();
                images[i][PdfNames.Subtype] = PdfNames.Image;
                images[i][PdfNames.Width] = new PdfCosNumber(2);
                images[i][PdfNames.Height] = new PdfCosNumber(1);
                images[i][PdfNames.BitsPerComponent] = new PdfCosNumber(8);
                images[i][PdfNames.ColorSpace] = PdfNames.DeviceGray;
                images[i][PdfNames.Length] = new PdfCosNumber(2);
                images[i].InternalStream = new PdfBlockStream(new MemoryStream(new byte[] { (byte)(255 * i), (byte)(255 * i) }));
                PdfCosDictionary xObjects = new PdfCosDictionary();
                xObjects["/Im0"] = images[i];
                (document.Pages.Add().CosDictionary[PdfNames.Resources] as PdfCosDictionary)[PdfNames.XObject] = xObjects;
            }

            ImageDeduplicator.Deduplicate(document);
            Assert.Same(images[1], ((document.Pages[1].CosDictionary[PdfNames.Resources] as PdfCosDictionary)[PdfNames.XObject] as PdfCosDictionary)["/Im0"]);
        }

        /// <summary>
        /// Signature data is DER: object identifiers and integers encode as in X.690.
        /// </summary>
        [Fact]
        public void SignatureDataIsDer()
        {
            Asn1Sequence sequence = new Asn1Sequence();
            sequence.Data.Add(new Asn1ObjectIdentifier("1.2.840.113549.1.7.2"));
            sequence.Data.Add(new Asn1Integer(128));
            sequence.Data.Add(new Asn1Integer("FF"));

            Assert.Equal(new byte[] { 0x30, 0x13, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x02, 0x02, 0x02, 0x00, 0x80, 0x02, 0x02, 0x00, 0xFF }, sequence.ComputeDer());
        }

        /// <summary>
        /// Replacing a follow-up action replaces its dictionary in the /Next array.
        /// </summary>
        [Fact]
        public void ReplacedFollowUpActionIsWrittenToNext()
        {
            Mivoza.Pdf.Actions.PdfUriAction action = new Mivoza.Pdf.Actions.PdfUriAction();
            action.URI = "http://a.example/";
            action.Actions = new Mivoza.Pdf.Actions.PdfActionCollection();
            Mivoza.Pdf.Actions.PdfUriAction next = new Mivoza.Pdf.Actions.PdfUriAction();
            next.URI = "http://b.example/";
            action.Actions.Add(next);
            Mivoza.Pdf.Actions.PdfUriAction other = new Mivoza.Pdf.Actions.PdfUriAction();
            other.URI = "http://c.example/";
            action.Actions[0] = other;

            PdfCosArray nextArray = (PdfCosArray)action.CosAction[PdfNames.Next];
            Assert.Equal(1, nextArray.Length);
            Assert.Same(other.CosAction, nextArray[0]);
        }

        /// <summary>
        /// CSS rules of a style block and of a style attribute keep values with colons and skip
        /// declarations without one.
        /// </summary>
        [Fact]
        public void StyleRulesKeepValuesWithColons()
        {
            string svg = "<svg><style><![CDATA[rect{fill:url(http://a.example/p);stray}]]></style><rect style=\"fill:url(http://b.example/p);stray\"/></svg>";
            Mivoza.Pdf.Core.Xml.XmlDocument document = new Mivoza.Pdf.Core.Xml.XmlDocument();
            document.Load(new MemoryStream(Encoding.UTF8.GetBytes(svg)));

            Assert.Equal("url(http://a.example/p)", document.Css["rect"]["fill"]);
            Assert.Single(document.Css["rect"]);
            Mivoza.Pdf.Core.Xml.XmlNode rect = document.Root.ChildNodes.Find(node => node.Name.LocalName == "rect");
            Assert.Equal("url(http://b.example/p)", rect.Style["fill"]);
            Assert.Single(rect.Style);
        }

        /// LZW data without an end-of-data code keeps its last code when that code ends on the last
        /// input byte (TIFF strips).
        /// </summary>
        [Fact]
        public void LzwDataWithoutEndCodeKeepsLastCode()
        {
            // 9-bit codes: clear, then 'A' to 'G'; 72 bits fill exactly 9 bytes.
            byte[] lzw = new byte[] { 0x80, 0x10, 0x48, 0x44, 0x32, 0x21, 0x14, 0x8C, 0x47 };

            PdfBlockStream decoded = new LzwCodec((PdfCosDictionary)null).Decode(new MemoryStream(lzw));

            Assert.Equal("ABCDEFG", Latin1(decoded.ToArray()));
        }

        /// <summary>
        /// An array of a loaded document that is only cleared is written by an incremental save.
        /// </summary>
        [Fact]
        public void ClearedArrayIsSavedIncrementally()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            document.Pages.Add().CosDictionary["/dvTags"] = new PdfCosArray(1, 2);
            MemoryStream output = new MemoryStream();
            document.Save(output);

            PdfFixedDocument loaded = new PdfFixedDocument(new MemoryStream(output.ToArray()), new PdfDocumentFeatures());
            ((PdfCosArray)loaded.Pages[0].CosDictionary["/dvTags"]).Clear();
            loaded.Save(output);

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            Assert.Equal(0, ((PdfCosArray)saved.Pages[0].CosDictionary["/dvTags"]).Length);
        }
    }
}
