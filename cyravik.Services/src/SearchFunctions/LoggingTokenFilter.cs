/*
 * Passes each token of the wrapped stream through unchanged and writes its term text to the debug
 * log. termAtt reads the current token because Lucene shares attribute instances along the stream
 * chain.
 */
using log4net;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.TokenAttributes;

namespace cyravik.Services.SearchFunctions
{
  public sealed class LoggingTokenFilter : TokenFilter
  {
    private readonly ICharTermAttribute termAtt;

    private static ILog _log = LogManager.GetLogger("cyravik.Server");

    public LoggingTokenFilter(TokenStream input) : base(input)
    {
      termAtt = AddAttribute<ICharTermAttribute>();
    }

    public override bool IncrementToken()
    {
      bool hasNext = m_input.IncrementToken();
      if (hasNext)
      {
        _log.Debug(termAtt.ToString());
      }
      return hasNext;
    }
  }
}
