using System;
using System.IO;
using System.Text;
using OpenMcdf;

namespace GetDocText.Doc
{
    /// <summary>
    /// Reads the text of a Word 97-2003 document (.doc): the pieces the piece table (Clx) of the
    /// table stream names, taken from the WordDocument stream of the compound file.
    /// </summary>
    public class TextLoader
    {
        private readonly string _fileName;

        public TextLoader(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// False (and an empty text) when the file is no Word 97 document or cannot be read.
        /// </summary>
        public bool LoadText(out string text)
        {
            text = "";
            try
            {
                byte[] wordDocument, table;
                using (RootStorage root = RootStorage.OpenRead(_fileName))
                {
                    wordDocument = ReadStream(root, "WordDocument");
                    // FIB base, offset 0x0A, bit 0x0200 (fWhichTblStm): which table stream holds the Clx.
                    bool table1 = (BitConverter.ToUInt16(wordDocument, 0x0A) & 0x0200) != 0;
                    table = ReadStream(root, table1 ? "1Table" : "0Table");
                }

                // FibRgFcLcb97: fcClx / lcbClx.
                int fcClx = BitConverter.ToInt32(wordDocument, 0x01A2);
                int lcbClx = BitConverter.ToInt32(wordDocument, 0x01A6);

                int pos = fcClx;
                // Skip the Prc entries (0x01, cbGrpprl, grpprl) up to the Pcdt (0x02).
                while (pos < fcClx + lcbClx && table[pos] == 0x01)
                    pos += 3 + BitConverter.ToInt16(table, pos + 1);
                if (table[pos] != 0x02)
                    return false;

                int lcb = BitConverter.ToInt32(table, pos + 1);
                int plc = pos + 5;
                int pieces = (lcb - 4) / 12;

                StringBuilder sb = new StringBuilder();
                Encoding ansi = Encoding.GetEncoding(1252);
                for (int i = 0; i < pieces; i++)
                {
                    int cpStart = BitConverter.ToInt32(table, plc + i * 4);
                    int cpEnd = BitConverter.ToInt32(table, plc + (i + 1) * 4);
                    int pcd = plc + (pieces + 1) * 4 + i * 8;
                    uint fc = BitConverter.ToUInt32(table, pcd + 2);
                    int count = cpEnd - cpStart;

                    if ((fc & 0x40000000) != 0)
                        sb.Append(ansi.GetString(wordDocument, (int)((fc & ~0x40000000u) / 2), count));
                    else
                        sb.Append(Encoding.Unicode.GetString(wordDocument, (int)fc, count * 2));
                }

                // Paragraph and cell marks become line breaks; other field and control marks go.
                StringBuilder clean = new StringBuilder(sb.Length);
                foreach (char c in sb.ToString())
                {
                    if (c == '\r' || c == '\a' || c == '\v')
                        clean.Append(Environment.NewLine);
                    else if (c == '\t' || c >= ' ')
                        clean.Append(c);
                }
                text = clean.ToString();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static byte[] ReadStream(RootStorage root, string name)
        {
            using (Stream s = root.OpenStream(name))
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
