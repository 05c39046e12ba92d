/*
 * Wraps a media rendition dictionary and keeps its properties in step with it. The parameterless
 * constructor first runs the wrapping constructor, then stamps Type and S and attaches a new clip
 * dictionary under C. ShowControls and Duration live in dictionaries nested under P and then BE.
 * Their setters create those dictionaries only when a write actually changes the stored value.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
  internal class MediaRendition
  {
    private PdfCosDictionaryContainer dictionary;
    private MediaClipData mediaClip;

    internal MediaRendition()
      : this(new PdfCosDictionaryContainer())
    {
      // These writes run after the chained constructor has stored the new dictionary, so they land
      // in it.
      dictionary[Core.PdfNames.Type] = Core.PdfNames.Rendition;
      dictionary[Core.PdfNames.S] = Core.PdfNames.MR;
      MediaClip = new MediaClipData();
      // The getter already returns false when P/BE are absent, so this setter call returns early
      // and writes no P entry.
      ShowControls = false;
    }

    /// <summary>
    /// Nothing is added to a wrapped dictionary, and the C entry is not read here, so MediaClip
    /// returns null until it is assigned.
    /// </summary>
    internal MediaRendition(PdfCosDictionaryContainer dictionary)
    {
      this.dictionary = dictionary;
    }

    internal PdfCosDictionaryContainer Dictionary
    {
      get
      {
        return dictionary;
      }
    }

    internal string Name
    {
      get
      {
        return dictionary.GetKeyValueAsString("/N", "");
      }
      set
      {
        if (value != null)
          dictionary[Core.PdfNames.N] = new PdfCosString(value);
        else
          dictionary[Core.PdfNames.N] = null;
      }
    }

    internal MediaClipData MediaClip
    {
      get
      {
        return mediaClip;
      }
      set
      {
        mediaClip = value;
        if (mediaClip != null)
          dictionary[Core.PdfNames.C] = mediaClip.Dictionary;
        else
          dictionary[Core.PdfNames.C] = null;
      }
    }

    internal bool ShowControls
    {
      get
      {
        bool flag = false;
        // Returns false unless both P and BE are dictionaries and BE holds a C boolean.
        if (dictionary[Core.PdfNames.P] is PdfCosDictionary cosDictionary && cosDictionary[Core.PdfNames.BE] is PdfCosDictionary pdfCosDictionary)
          flag = pdfCosDictionary.GetKeyValueAsBool("/C", false);
        return flag;
      }
      set
      {
        // The early return keeps an unchanged value from creating empty P and BE dictionaries.
        if (value == ShowControls)
          return;
        if (!(dictionary[Core.PdfNames.P] is PdfCosDictionary cosDictionary1))
        {
          cosDictionary1 = new PdfCosDictionary();
          dictionary[Core.PdfNames.P] = cosDictionary1;
        }
        if (!(cosDictionary1[Core.PdfNames.BE] is PdfCosDictionary cosDictionary2))
        {
          cosDictionary2 = new PdfCosDictionary();
          cosDictionary1[Core.PdfNames.BE] = cosDictionary2;
        }
        cosDictionary2[Core.PdfNames.C] = new PdfCosBoolean(value);
      }
    }

    internal double Duration
    {
      get
      {
        // -1 means no duration. It is returned when P, BE or D is missing, when S is neither /T
        // nor /F, or when /T has no T dictionary.
        double num = -1d;
        if (dictionary[Core.PdfNames.P] is PdfCosDictionary cosDictionary1)
        {
          PdfCosDictionary cosDictionary2 = cosDictionary1[Core.PdfNames.BE] as PdfCosDictionary;
          if (cosDictionary2 != null && cosDictionary2[Core.PdfNames.D] is PdfCosDictionary pdfCosDictionary)
          {
            string durationType = pdfCosDictionary.GetKeyValueAsString("/S", "");
            // For example, D with S /T and T holding V 12.5 reads as 12.5, while S /F reads as 0
            // regardless of T.
            if (durationType == "/T")
            {
              if (pdfCosDictionary[Core.PdfNames.T] is PdfCosDictionary cosDictionary3)
                num = cosDictionary3.GetKeyValueAsNumber("/V", -1.0);
            }
            else if (durationType == "/F")
            {
              num = 0d;
            }
          }
        }
        return num;
      }
      set
      {
        // -1 is the only negative value accepted, so 0.5 passes and -0.5 throws.
        if (value < 0.0 && value != -1.0)
          throw new System.ArgumentOutOfRangeException("Duration", "Duration cannot be less than 0.");
        // Setting -1 when no D exists returns here, because the getter already reports -1.
        if (value == Duration)
          return;
        if (!(dictionary[Core.PdfNames.P] is PdfCosDictionary cosDictionary1))
        {
          cosDictionary1 = new PdfCosDictionary();
          dictionary[Core.PdfNames.P] = cosDictionary1;
        }
        if (!(cosDictionary1[Core.PdfNames.BE] is PdfCosDictionary cosDictionary2))
        {
          cosDictionary2 = new PdfCosDictionary();
          cosDictionary1[Core.PdfNames.BE] = cosDictionary2;
        }
        PdfCosDictionary cosDictionary3 = cosDictionary2[Core.PdfNames.D] as PdfCosDictionary;
        // D is created only for a real duration. Setting -1 on an existing D removes the key
        // instead.
        if (cosDictionary3 == null)
        {
          if (value != -1.0)
          {
            cosDictionary3 = new PdfCosDictionary();
            cosDictionary2[Core.PdfNames.D] = cosDictionary3;
          }
        }
        else if (value == -1.0)
        {
          cosDictionary3 = null;
          cosDictionary2.RemoveKey("/D");
        }
        // The reference is null at this point only after -1 removed D, so nothing else is written.
        if (cosDictionary3 == null)
          return;
        // A value of 0 is stored as the F subtype with T cleared. Any other value, such as 30,
        // gives D with S /T and a T dictionary holding S /S and V 30.
        if (value == 0.0)
        {
          cosDictionary3[Core.PdfNames.S] = Core.PdfNames.F;
          cosDictionary3[Core.PdfNames.T] = null;
        }
        else
        {
          cosDictionary3[Core.PdfNames.S] = Core.PdfNames.T;
          if (!(cosDictionary3[Core.PdfNames.T] is PdfCosDictionary pdfCosDictionary))
          {
            pdfCosDictionary = new PdfCosDictionary();
            pdfCosDictionary[Core.PdfNames.S] = Core.PdfNames.S;
            cosDictionary3[Core.PdfNames.T] = pdfCosDictionary;
          }
          // An existing T dictionary is reused, so only its V changes.
          pdfCosDictionary[Core.PdfNames.V] = new PdfCosNumber(value);
        }
      }
    }
  }
}
