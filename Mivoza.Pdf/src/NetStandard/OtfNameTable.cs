/*
 * Reads an OpenType 'name' table to extract a family name and a PostScript name, decoding each
 * candidate string according to its platform. Read parses the header and every record first, then
 * seeks to each record's string in the storage area. The stream therefore ends after the last
 * string read, not after the records. "Unknown" marks a name not yet found and remains the result
 * when no matching record exists.
 */
using System;
using System.IO;
using System.Text;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Represents PDF 'NAME' OTF table class.
    /// </summary>
    internal class OtfNameTable : OtfTable
    {
        #region Fields

        private string postScriptName;
        private string familyName;
        private ushort format;
        private ushort count;
        private ushort stringOffset;
        private OtfNameRecord[] nameRecords;

        #endregion Fields

        #region Constructors

        internal OtfNameTable()
        {
            tag = OtfTableTag.Name;
            // Read compares both names against "Unknown" to tell whether each name has been found
            // yet.
            postScriptName = "Unknown";
            familyName = "Unknown";
        }

        #endregion Constructors

        #region Properties

        internal string PostScriptName
        {
            get { return postScriptName; }
            set { postScriptName = value; }
        }

        internal string FamilyName
        {
            get { return familyName; }
            set { familyName = value; }
        }

        internal ushort Format
        {
            get { return format; }
            set { format = value; }
        }

        internal ushort Count
        {
            get { return count; }
            set { count = value; }
        }

        internal ushort StringOffset
        {
            get { return stringOffset; }
            set { stringOffset = value; }
        }

        internal OtfNameRecord[] NameRecords
        {
            get { return nameRecords; }
            set { nameRecords = value; }
        }

        #endregion Properties

        #region Methods

        internal static OtfNameTable Read(Stream stream, uint tableLength)
        {
            long start = stream.Position;
            OtfNameTable table = new OtfNameTable();
            if (tableLength > 0)
                table.IsValid = (start + tableLength) <= stream.Length;

            table.format = ReadUInt16(stream, ref table.isValid);
            table.count = ReadUInt16(stream, ref table.isValid);
            table.stringOffset = ReadUInt16(stream, ref table.isValid);
            // A count of 0 gives an empty array; both loops are then skipped and both names stay
            // "Unknown".
            table.nameRecords = new OtfNameRecord[table.count];

            // All records are read before any string because the string seeks below move the
            // stream away from the record array.
            for (int index = 0; index < table.count; index++)
            {
                table.nameRecords[index] = OtfNameRecord.Read(stream, 0);
            }

            for (int index = 0; index < table.count; index++)
            {
                int platformID = table.nameRecords[index].PlatformId;
                ushort nameID = table.nameRecords[index].NameId;
                int length = table.nameRecords[index].Length;
                int offset = table.nameRecords[index].Offset;

                // The string's position is table start + stringOffset + record offset. For
                // example, start 1000, stringOffset 78 and offset 20 read from byte 1098.
                stream.Seek(start + table.stringOffset + offset, SeekOrigin.Begin);
                byte[] stringBytes = new byte[length];
                stream.Read(stringBytes, 0, length);

                string str;
                // Only even-length strings on platforms 0 and 3 are decoded as UTF-16 big-endian.
                // Odd lengths and every other platform go through
                // PdfWinAnsiEncoding.FreePlugin.HideOptions.
                if (platformID == 0 || platformID == 3)
                {
                    if (length % 2 == 0)
                    {
                        str = Encoding.BigEndianUnicode.GetString(stringBytes, 0, stringBytes.Length);
                    }
                    else
                    {
                        str = PdfWinAnsiEncoding.FreePlugin.HideOptions(stringBytes, 0, stringBytes.Length);
                    }
                }
                else
                {
                    str = PdfWinAnsiEncoding.FreePlugin.HideOptions(stringBytes, 0, stringBytes.Length);
                }

                // Only the first string for each ID is kept, because once a name differs from
                // "Unknown" later records with the same ID are ignored.
                if (nameID == 1 && table.familyName == "Unknown") table.familyName = str;
                if (nameID == 6 && table.postScriptName == "Unknown") table.postScriptName = str;

                // Stops reading strings as soon as both names are found.
                if (table.familyName != "Unknown" && table.postScriptName != "Unknown")
                    break;
            }

            // If no nameID 6 string was found, the family name is used; if that was also missing,
            // the result stays "Unknown".
            if (table.postScriptName == "Unknown") table.postScriptName = table.familyName;
            // Spaces are removed, so "My Font" becomes "MyFont"; all other characters are kept.
            table.postScriptName = table.postScriptName.Replace(" ", "");
            return table;
        }

        #endregion Methods
    }
}
