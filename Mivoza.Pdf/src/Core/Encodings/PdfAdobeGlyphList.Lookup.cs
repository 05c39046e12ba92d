/*
 * Resolves a glyph name to a character code. It first drops any suffix that starts at the first
 * '.' or '_' and then looks the name up in the static name table. If the table has no entry, it
 * parses names of the form uniXXXX or uXXXX as hexadecimal and aNN as decimal. The result is 0
 * when none of these steps produces a value.
 */
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Core.Encodings
{
   public partial class PdfAdobeGlyphList
   {
      private static Dictionary<string, char> glyphNameTable;

      public PdfAdobeGlyphList()
      {
      }

      internal static Dictionary<string, char> GlyphNameTable
      {
         get
         {
            return glyphNameTable;
         }
      }

      public static int LookupGlyphCode(string charName)
      {
         // For example, "A.sc" becomes "A" and "f_i" becomes "f" before the table lookup.
         int suffixIndex = charName.IndexOfAny(new char[] { '.', '_' });
         if (suffixIndex != -1)
         {
            charName = charName.Substring(0, suffixIndex);
         }

         char mapped = '\0';
         if (glyphNameTable.TryGetValue(charName, out mapped))
         {
            return mapped;
         }

         int code = 0;

         // The "uni" test must come before the plain "u" test. Otherwise "uni0041" would parse
         // "ni0041" as hex, fail and give 0; here it gives 0x41 = 65.
         if (charName.StartsWith("uni"))
         {
            int.TryParse(charName.Substring(3), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out code);
         }
         else if (charName.StartsWith("u"))
         {
            bool parsedHex = int.TryParse(charName.Substring(1), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out code);
         }
         else if (charName.StartsWith("a") && charName.Length >= 3)
         {
            // Digits after 'a' are read as decimal, so "a65" gives 65, while "a5" is too short to
            // be tried; a failed parse leaves code at 0.
            bool parsedDecimal = int.TryParse(charName.Substring(1), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out code);
         }

         return code;
      }
   }
}
