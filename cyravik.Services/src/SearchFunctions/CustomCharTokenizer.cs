using System.IO;
using Lucene.Net.Analysis.TokenAttributes;
using Lucene.Net.Analysis.Util;
using Lucene.Net.Util;

namespace cyravik.Services.SearchFunctions
{
  public sealed class CustomCharTokenizer: CharTokenizer
  {
    public CustomCharTokenizer(LuceneVersion matchVersion, TextReader input): base(matchVersion, input)
    {
    }

    protected override bool IsTokenChar(int c)
    {
      char ch = (char)c;
      if (char.IsLetterOrDigit(ch)) return true;

      // Changes begin here: Added the (char == '.') condition to tolerate . as a word character
      // therefor the original word "decimal.min" stays together as one word
      switch (ch)
      {
        case '-':
        case '+':
        case ':':
        case '@':
        case ',':
        case '_':
        case '.':
        case '/':
        {
          return true;
        }

        default:
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Returns the code point unchanged. Lowercasing happens later in LowerCaseFilter.
    /// </summary>
    protected override int Normalize(int c)
    {
      return c;
    }
  }
}
