/*
 * Supplies stop-word sets for analyzers: a fixed German list that ignores case, Lucene's built-in
 * English list, and their union. The German and English sets are static and shared by all callers.
 * GetMaxStopwords builds a fresh set on each call, so a caller can change the result without
 * touching the shared sets.
 */
using Lucene.Net.Analysis.Core;
using Lucene.Net.Analysis.Util;
using Lucene.Net.Util;

namespace cyravik.Services.SearchFunctions
{
  class StopWordsHelper
  {
    /// <summary>
    /// The trailing true makes matching ignore case. Entries such as d.h and z.b can only match
    /// when the tokenizer keeps dots inside words, as CustomCharTokenizer does. The repeated ihr
    /// ends up as one entry.
    /// </summary>
    static readonly CharArraySet germanStopwords = new CharArraySet(LuceneVersion.LUCENE_48, new[] {
            "der","die","das","des","dem","den",
            "ein","eine","eines","einem","einen",
            "kein","keine","keines","keinem","keinen",
            "ich","du","er","sie","es","wir","ihr","man",
            "mich","mir","dich","dir","ihn","ihm","uns","euch","ihnen",
            "mein","dein","ihr","unser","euer",
            "wer","wen","wem","was","etwas","nichts","jemand","niemand",
            "und","oder","aber","denn","sondern","dass","daß","weil",
            "wenn","ob","wie","als","sowie","weder","noch",
            "an","auf","aus","außer","ausser","bei","bis","durch",
            "für","gegen","mit","nach","ohne","seit","um","von","vor",
            "zu","über","unter","zwischen","gegenüber","in","im","ins",
            "am","beim","vom","zum","zur","ans","aufs",
            "ab","nicht","auch","nur","schon","so","da","dort","hier","ja","nein","d.h","z.b"
        }, true);

    static readonly CharArraySet englishStopwords = StopAnalyzer.ENGLISH_STOP_WORDS_SET;

    public static CharArraySet GetGermanStopwords() => germanStopwords;

    /// <summary>
    /// Returns the english stopwords of the stop analyzer.
    /// </summary>
    public static CharArraySet GetEnglishStopwords() => englishStopwords;

    /// <summary>
    /// get the union of the german and english stopwords
    /// </summary>
    public static CharArraySet GetMaxStopwords()
    {
      var stopwords = new CharArraySet(LuceneVersion.LUCENE_48, germanStopwords, true);
      foreach (var englishStopword in englishStopwords)
      {
        stopwords.Add(englishStopword);
      }

      return stopwords;
    }
  }
}
