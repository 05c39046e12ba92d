using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// The predefined CMaps that CMap.GetObject names. They are Adobe's published CMap files, read from
    /// the CMap folder beside this assembly (the build copies them there from Debian's poppler-data).
    /// </summary>
    partial class CMap
    {
        private static CMap GetPredefinedCMAP_Adobe_Cns1_Ucs2() { return LoadPredefined("Adobe-CNS1-UCS2"); }
        private static CMap GetPredefinedCMAP_Adobe_Gb1_Ucs2() { return LoadPredefined("Adobe-GB1-UCS2"); }
        private static CMap GetPredefinedCMAP_Adobe_Japan1_Ucs2() { return LoadPredefined("Adobe-Japan1-UCS2"); }
        private static CMap GetPredefinedCMAP_Adobe_Korea1_Ucs2() { return LoadPredefined("Adobe-Korea1-UCS2"); }
        private static CMap GetPredefinedCMAP__83Pv_Rksj_H() { return LoadPredefined("83pv-RKSJ-H"); }
        private static CMap GetPredefinedCMAP__90Ms_Rksj_H() { return LoadPredefined("90ms-RKSJ-H"); }
        private static CMap GetPredefinedCMAP__90Msp_Rksj_H() { return LoadPredefined("90msp-RKSJ-H"); }
        private static CMap GetPredefinedCMAP_UniCns_Ucs2_H() { return LoadPredefined("UniCNS-UCS2-H"); }
        private static CMap GetPredefinedCMAP_UniCns_Utf16_H() { return LoadPredefined("UniCNS-UTF16-H"); }
        private static CMap GetPredefinedCMAP_UniGb_Ucs2_H() { return LoadPredefined("UniGB-UCS2-H"); }
        private static CMap GetPredefinedCMAP_UniGb_Utf16_H() { return LoadPredefined("UniGB-UTF16-H"); }
        private static CMap GetPredefinedCMAP_Gbk_Euc_H() { return LoadPredefined("GBK-EUC-H"); }
        private static CMap GetPredefinedCMAP_Gbk2K_H() { return LoadPredefined("GBK2K-H"); }
        private static CMap GetPredefinedCMAP_UniJis_ucs2_H() { return LoadPredefined("UniJIS-UCS2-H"); }
        private static CMap GetPredefinedCMAP_Kscpc_Euc_H() { return LoadPredefined("KSCpc-EUC-H"); }
        private static CMap GetPredefinedCMAP_Ksc_Euc_H() { return LoadPredefined("KSC-EUC-H"); }
        private static CMap GetPredefinedCMAP_Kscms_Uhc_H() { return LoadPredefined("KSCms-UHC-H"); }
        private static CMap GetPredefinedCMAP_UniKS_Ucs2_H() { return LoadPredefined("UniKS-UCS2-H"); }
        private static CMap GetPredefinedCMAP_UniKS_Utf16_H() { return LoadPredefined("UniKS-UTF16-H"); }

        /// <summary>
        /// Parses the CMap file in the CMap folder whose file name is exactly name, with no
        /// extension. Every call reads and parses the file again. A usecmap loads its parent the
        /// same way, recursively.
        /// </summary>
        private static CMap LoadPredefined(string name)
        {
            // CodeBase, not Location: a shadow-copied assembly still finds the folder it was installed in.
            string folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(CMap).Assembly.CodeBase).LocalPath), "CMap");
            string text = System.IO.File.ReadAllText(Path.Combine(folder, name), Encoding.ASCII);

            CMap file = new CMap();
            file.Name = name;
            file.Predefined = true;

            // Codes wider than 16 bits (UTF-16 surrogates, 4-byte GB codes) do not fit the mapping
            // table and are skipped.
            List<string> tokens = TokenizeCMap(text);
            string section = null;
            List<string> operands = new List<string>();
            for (int i = 0; i < tokens.Count; i++)
            {
                string token = tokens[i];
                // PostScript operands come before their operator, so the parent's name is the
                // token before usecmap. "/UniJIS-UCS2-H" loads the file "UniJIS-UCS2-H".
                if (token == "usecmap" && i > 0)
                {
                    file.Parent = LoadPredefined(tokens[i - 1].TrimStart('/'));
                }
                else if (token.StartsWith("begin", StringComparison.Ordinal) && token != "begincmap" && token != "begin")
                {
                    // Any begin token other than "begincmap" or a bare "begin" (from "dict begin")
                    // opens a section named by its suffix: "begincidrange" gives "cidrange".
                    // Clearing the operands keeps leftovers from pairing with the section's first
                    // entry.
                    section = token.Substring(5);
                    operands.Clear();
                }
                else if (section != null && token == "end" + section)
                {
                    // Only the matching end token closes the section. Tokens outside any section
                    // are ignored.
                    section = null;
                }
                else if (section != null && token == "[")
                {
                    // A range onto an array of destinations does not fit one range mapping.
                    while (i < tokens.Count && tokens[i] != "]") i++;
                    // The inner loop leaves i on "]", which the for loop then steps past. Clearing
                    // drops the lo and hi already collected for this entry.
                    operands.Clear();
                }
                else if (section != null)
                {
                    operands.Add(token);
                    // Codespace ranges and single entries take two operands; ranges take three.
                    // Other sections, such as notdefrange, are also counted in threes and then
                    // dropped by AddPredefinedEntry.
                    int needed = section == "codespacerange" || section == "cidchar" || section == "bfchar" ? 2 : 3;
                    if (operands.Count == needed)
                    {
                        AddPredefinedEntry(file, section, operands);
                        operands.Clear();
                    }
                }
            }

            // Sections arrive in file order, not code order. Map and MappingIndex binary-search by
            // source code, so the entries must be sorted here.
            file.SortMapping();
            return file;
        }

        private static void AddPredefinedEntry(CMap file, string section, List<string> operands)
        {
            // With two operands, hi equals lo and the second operand is dst. For codespacerange,
            // that second operand is the range's high end.
            int lo = ParseCMapCode(operands[0]);
            int hi = operands.Count == 3 ? ParseCMapCode(operands[1]) : lo;
            int dst = ParseCMapCode(operands[operands.Count - 1]);
            // A failed parse (-1) or a value above 16 bits is dropped, so none of the casts below
            // truncates.
            if (lo < 0 || hi < 0 || dst < 0 || hi > ushort.MaxValue || dst > ushort.MaxValue)
            {
                return;
            }

            switch (section)
            {
                case "codespacerange":
                    // The byte count comes from the hex digits of the low code: "<8140>" has four
                    // digits, so it is two bytes.
                    file.Codespaceranges.Add(new CodespaceRange((ushort)((operands[0].Length - 2) / 2), (ushort)lo, (ushort)dst));
                    break;
                case "cidrange":
                case "bfrange":
                    file.AddMapping((ushort)lo, (ushort)hi, (ushort)dst);
                    break;
                case "cidchar":
                case "bfchar":
                    file.AddPartialMapping((ushort)lo, (ushort)lo, CMapMappingKind.x, (ushort)dst);
                    break;
            }
        }

        private static int ParseCMapCode(string token)
        {
            int value;
            if (token.StartsWith("<", StringComparison.Ordinal) && token.EndsWith(">", StringComparison.Ordinal))
            {
                string hex = token.Substring(1, token.Length - 2);
                // Six hex digits at most keep the value below 2^24, so it is never negative and -1
                // stays free to mean failure. Eight-digit codes, such as 4-byte codespaces, end up
                // as -1.
                if (hex.Length > 0 && hex.Length <= 6 && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    return value;
                }
                return -1;
            }
            // Bare decimal operands are CIDs, as in cidrange and cidchar.
            return int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : -1;
        }

        /// <summary>
        /// Splits CMap text into tokens. Hex strings keep their angle brackets, brackets and braces
        /// stand alone, and comments and parenthesized strings are dropped.
        /// </summary>
        private static List<string> TokenizeCMap(string text)
        {
            List<string> tokens = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '%')
                {
                    while (i < text.Length && text[i] != '\n' && text[i] != '\r') i++;
                }
                else if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '<')
                {
                    // Everything up to the next '>' is one token, so "<8140>" stays a single code.
                    int end = text.IndexOf('>', i);
                    // A missing closing '>' or ')' ends tokenizing; the tokens read so far are
                    // kept.
                    if (end < 0) break;
                    tokens.Add(text.Substring(i, end - i + 1));
                    i = end + 1;
                }
                else if (c == '(')
                {
                    int end = text.IndexOf(')', i);
                    if (end < 0) break;
                    i = end + 1;
                }
                else if (c == '[' || c == ']' || c == '{' || c == '}')
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else
                {
                    int start = i;
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && "<>()[]{}%".IndexOf(text[i]) < 0) i++;
                    tokens.Add(text.Substring(start, i - start));
                }
            }
            return tokens;
        }
    }
}
