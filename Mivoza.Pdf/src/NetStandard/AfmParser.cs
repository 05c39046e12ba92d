/*
 * Reads an AFM font metrics text stream into an AfmFontInfo in three passes over one StreamReader.
 * The first pass reads header keys up to StartCharMetrics, the second reads per-character metric
 * lines up to EndCharMetrics, and the third skips forward to EndFontMetrics. Fields whose keys
 * never appear keep the defaults set by the AfmFontInfo constructor. An empty stream or a missing
 * section marker raises an Exception, and a malformed number surfaces as a parse exception.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// AFM font metrics parser.
    /// </summary>
    internal class AfmParser
    {
        public AfmParser()
        {

        }

        internal static AfmFontInfo Parse(Stream isAfmStream)
        {
            // The invariant culture makes "." the decimal separator whatever the thread culture,
            // so "ItalicAngle -12.5" reads as -12.5 on every machine.
            CultureInfo ci = CultureInfo.InvariantCulture;

            StreamReader sr = new StreamReader(isAfmStream, Encoding.UTF8);

            string line = sr.ReadLine();
            if (line == null)
                throw new Exception("The AFM stream is empty.");
            if (!line.StartsWith("StartFontMetrics"))
                throw new Exception("The AFM Stream is not valid because it does not starts with StartFontMetrics tag.");

            AfmFontInfo afmInfo = new AfmFontInfo();

            bool foundCharMetrics = false;
            while (true)
            {
                line = sr.ReadLine();
                if (line == null)
                {
                    break;
                }

                // Removing empty entries tolerates repeated spaces. The Length check skips lines
                // that have a key but no value. Text keys store only parts[1], so a multi-word
                // value such as a full name keeps just its first word.
                string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 1)
                {
                    string key = parts[0];
                    switch (key)
                    {
                        case "FontName":
                            afmInfo.ViewAssistant = parts[1];
                            break;
                        case "FullName":
                            afmInfo.BuildControl = parts[1];
                            break;
                        case "FamilyName":
                            afmInfo.RebuildTreeNode = parts[1];
                            break;
                        case "Weight":
                            afmInfo.SearchView = parts[1];
                            break;
                        case "FontBBox":
                            // Takes the four numbers after the key in order; a line with fewer
                            // than four values throws an index exception.
                            afmInfo.FormatEditor = new double[]
                                                      {
                                                          double.Parse(parts[1], ci.NumberFormat), double.Parse(parts[2],ci.NumberFormat), 
                                                          double.Parse(parts[3],ci.NumberFormat), double.Parse(parts[4],ci.NumberFormat)
                                                      };
                            break;
                        case "EncodingScheme":
                            afmInfo.EnableFunction = parts[1];
                            break;
                        case "CharacterSet":
                            afmInfo.FormatBookmark = parts[1];
                            break;
                        case "CapHeight":
                            afmInfo.ClearBookmark = double.Parse(parts[1],ci.NumberFormat);
                            break;
                        case "XHeight":
                            afmInfo.DetachWindow = double.Parse(parts[1],ci.NumberFormat);
                            break;
                        case "Ascender":
                            afmInfo.SplitPage = double.Parse(parts[1],ci.NumberFormat);
                            break;
                        case "Descender":
                            afmInfo.SearchForm = double.Parse(parts[1],ci.NumberFormat);
                            break;
                        case "StdHW":
                            afmInfo.FreeDevice = double.Parse(parts[1], ci.NumberFormat);
                            break;
                        case "StdVW":
                            afmInfo.OpenProject = double.Parse(parts[1], ci.NumberFormat);
                            break;
                        case "UnderlinePosition":
                            afmInfo.OpenDialog = double.Parse(parts[1],ci.NumberFormat);
                            break;
                        case "UnderlineThickness":
                            afmInfo.DisconnectNetwork = double.Parse(parts[1], ci.NumberFormat);
                            break;
                        case "ItalicAngle":
                            afmInfo.ClearGroup = double.Parse(parts[1], ci.NumberFormat);
                            break;
                        case "IsFixedPitch":
                            // Only the exact lowercase "true" sets fixed pitch; any other value,
                            // "True" included, leaves it false.
                            afmInfo.SearchSymbol = parts[1] == "true" ? true : false;
                            break;
                        case "StartCharMetrics":
                            foundCharMetrics = true;
                            break;
                    }
                }

                // The header loop ends once StartCharMetrics has been seen, so header keys placed
                // after that line are never read.
                if (foundCharMetrics) break;
            }

            if (!foundCharMetrics)
                throw new Exception("The StartCharMetrics section is missing in AFM stream.");

            bool foundEndMetrics = false;

            double sdMin = 0; double sdMax = 0;
            // The minimum starts at 999 so that the first parsed code replaces it, while the
            // maximum starts at 0.
            int charIndex = 999;
            int charIndexMax = 0;

            while (true)
            {
                line = sr.ReadLine();
                if (line == null)
                    break;
                if (line.StartsWith("EndCharMetrics"))
                {
                    foundEndMetrics = true;
                    break;
                }

                // Splitting on both spaces and semicolons turns "C 65 ; WX 722 ; N A ;" into C,
                // 65, WX, 722, N, A. C sets charCode to 65, WX stores 722 under key 65, and the
                // scan of that line then stops.
                string[] myparts = line.Split(new char[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
                int charCode = 0;

                for (int i = 0; i < myparts.Length; i++)
                {
                    bool cycleBreak = false;
                    switch (myparts[i])
                    {
                        case "C":
                            charCode = int.Parse(myparts[i + 1]);
                            break;

                        case "WX":
                            afmInfo.JoinPackage[charCode] = double.Parse(myparts[i + 1], ci.NumberFormat);
                            cycleBreak = true;
                            break;
                    }

                    if (cycleBreak) break;
                }

                if (charCode != -1)
                {
                    // The width of code 32 becomes the default width, which PdfType1Font uses for
                    // codes with no entry; if no code 32 line exists, the default stays 0.
                    if (charCode == 32)
                        sdMin = afmInfo.JoinPackage[charCode];
                    if (charCode < charIndex)
                        charIndex = charCode;
                    if (charCode > charIndexMax)
                        charIndexMax = charCode;
                    // Keeps the largest width seen, so widths of 250, 722 and 1000 give a maximum
                    // of 1000.
                    if (afmInfo.JoinPackage[charCode] > sdMax)
                        sdMax = afmInfo.JoinPackage[charCode];
                }
            }

            // These totals are assigned before the end-marker check, but a missing EndCharMetrics
            // still throws, and the caller never receives the object.
            afmInfo.SortFunction = sdMin;
            afmInfo.CloneDrive = charIndex;
            afmInfo.RegisterPane = charIndexMax;
            afmInfo.ProcessDrive = sdMax;

            if (!foundEndMetrics)
                throw new Exception("The EndCharMetrics section is missing in AFM stream.");

            bool foundEnd = false;

            // Lines between EndCharMetrics and EndFontMetrics, such as kerning or composite data,
            // are read and discarded.
            while (true)
            {
                line = sr.ReadLine();
                if (line == null)
                    break;
                if (!line.StartsWith("EndFontMetrics"))
                {
                    continue;
                }
                foundEnd = true;
                break;
            }
            if (!foundEnd)
                throw new Exception("The EndFontMetrics section is missing in AFM stream.");

            return afmInfo;
        }
    }
}
