using System.IO;
using log4net;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Util;
using Lucene.Net.Util;

namespace cyravik.Services.SearchFunctions
{
  /// <summary>
  /// Splits text with CustomCharTokenizer, lowercases the tokens, then removes stopwords. The
  /// stopword test therefore sees lowercase tokens.
  /// </summary>
  public sealed class DvCustomAnalyzer: StopwordAnalyzerBase
  {
    /// <summary>
    /// Builds an analyzer without stop words.
    /// </summary>
    public DvCustomAnalyzer(LuceneVersion version): this(version, null)
    {
    }

    /// <summary>
    /// Builds an analyzer with the stop words from the given set.
    /// </summary>
    /// <param name="version"> lucene compatibility version </param>
    /// <param name="stopwords"> a stopword set </param>
    public DvCustomAnalyzer(LuceneVersion version, CharArraySet stopwords): base(version, stopwords)
    {
      m_matchVersion = version;
      // The set is copied read-only, so later changes to the caller's set do not affect this
      // analyzer. A null set becomes an empty set, so StopFilter always has one.
      m_stopwords = stopwords == null ? CharArraySet.Empty : CharArraySet.Copy(version, stopwords).AsReadOnly();
    }

    /// <summary>
    /// Gets the stopwords for this analyzer; never <code>null</code>. </summary>
    public override CharArraySet StopwordSet => m_stopwords;

    /// <summary>
    /// holds the stopwords used for tokenization if stopwords should be enabled
    /// </summary>
    protected readonly CharArraySet m_stopwords;

    protected readonly LuceneVersion m_matchVersion;
    
    private static ILog _log = LogManager.GetLogger("cyravik.Server");

    protected override TokenStreamComponents CreateComponents(string fieldName, TextReader reader)
    {
      Tokenizer source = new CustomCharTokenizer(m_matchVersion, reader);
      // Lowercasing must come before StopFilter so that capitalised forms such as "Der" also match
      // a lowercase stopword list.
      TokenStream result = new LowerCaseFilter(m_matchVersion, source);
      result = new StopFilter(m_matchVersion, result, m_stopwords);
      return new TokenStreamComponents(source, result);
    }
  }
}
