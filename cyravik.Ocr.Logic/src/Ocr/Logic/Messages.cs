/*
 * Defines the messages and data objects passed between the OCR actors. A single BasicDocData
 * instance travels by reference inside every page, split, finalize and error message, and actors
 * fill in PageCount, PreviewFilename and FulltextContent on it as the job moves along.
 * PageProgressMessage carries one page and its next step. DocMergeProcessObject gathers page
 * messages for the merge, and PageOsdResult compares orientation and script detection results and
 * decides whether they are strong enough to rotate a page.
 */
using System;
using System.Collections.Generic;
using System.IO;

using TesseractOCR.Enums;


namespace cyravik.Ocr.Logic
{
    public class BasicDocData
    {
        public StartProcessMessage StartMessage { get; set; }

        public Guid ProcessGuid { get; set; }

        public string OriginalFilename { get; set; }
        public FileFormat OriginalFileFormat { get; set; }

        public int PageCount { get; set; }

        public String PreviewFilename { get; set; }

        public string FulltextContent { get; set; }

        public byte[] Thumbnail { get; set; }

        private String _shortOriginalFileName = null;
        /// <summary>
        /// Computes the file name part once and caches it. While OriginalFilename is null or empty
        /// it returns null and tries again on the next read. Once cached, it does not follow later
        /// changes to OriginalFilename.
        /// </summary>
        public String ShortOriginalFileName
        {
            get
            {
                if (String.IsNullOrEmpty(_shortOriginalFileName))
                {
                    if (!String.IsNullOrEmpty(OriginalFilename))
                    {
                        _shortOriginalFileName = new FileInfo(OriginalFilename).Name;
                    }
                }

                return _shortOriginalFileName;
            }
        }

        public int ObjectId { get; set; }
        public int VersionId { get; set; }
        public int SystemReferenceId { get; set; }
    }

    public class StartProcessMessage
    {
        public string OriginalFilename { get; set; }

        public int ObjectId { get; set; }
        public int VersionId { get; set; }
        public int SystemReferenceId { get; set; }

        public String Language { get; set; }

        public bool SkipPageRotation { get; set; }

    }

    public class FinalizeProcessMessage
    {
        public BasicDocData DocData { get; set; }
    }


    public class SplitDocMessage
    {
        public BasicDocData DocData { get; set; }

    }

    public class ErrorMessage
    {
        /// <summary>
        /// Names the stage that failed, for example "PdfMerge", and appears in the job control
        /// error log.
        /// </summary>
        public String Module { get; set; }

        public BasicDocData DocData { get; set; }

        public Exception Error { get; set; }

        // auxiliary variables        
        public DocMergeProcessObject MergeProcessObject { get; set; }

    }


    public class PageOsdResult
    {
        public int TextOrientation = 0;
        public float TextOrientationConfidence = 0;
        public ScriptName ScriptDetected = ScriptName.Unknown;
        public float ScriptDetectionConfidence = 0;

        /// <summary>
        /// True only when osd1 has strictly higher orientation and script confidences and a known
        /// script. For example, (3, 2, Latin) against (3, 1, Latin) is false because the
        /// orientation confidences are equal.
        /// </summary>
        public static bool operator >(PageOsdResult osd1, PageOsdResult osd2)
        {
            if (((osd1.TextOrientationConfidence > osd2.TextOrientationConfidence) &&
                    (osd1.ScriptDetectionConfidence > osd2.ScriptDetectionConfidence) &&
                    (osd1.ScriptDetected != ScriptName.Unknown))
                    )
                return true;
            else
                return false;
        }

        /// <summary>
        /// This is the plain negation of &gt;. For two equal results, a &lt; b and b &lt; a are
        /// both true.
        /// </summary>
        public static bool operator <(PageOsdResult osd1, PageOsdResult osd2)
        {
            return !(osd1 > osd2);
        }

        /// <summary>
        /// Rules are checked in order. Orientation 4, script 2, Latin passes the first rule.
        /// Orientation 2, script 6, Cyrillic fails every rule: the second needs Latin, the third
        /// needs orientation above 5, and the fourth needs above 10.
        /// </summary>
        public bool IsGoodEnoughToRotatePage
        {
            get
            {
                if ((TextOrientationConfidence > 3) && (ScriptDetectionConfidence > 1) && (ScriptDetected == ScriptName.Latin))
                    return true;
                else if ((TextOrientationConfidence > 1) && (ScriptDetectionConfidence > 5) && (ScriptDetected == ScriptName.Latin))
                    return true;
                else if ((TextOrientationConfidence > 5) && (ScriptDetectionConfidence > 5) && (ScriptDetected != ScriptName.Unknown))
                    return true;
                else if ((TextOrientationConfidence > 10))
                    return true;

                return false;
            }
        }
    }

    public class PageProgressMessage
    {
        public BasicDocData DocData { get; set; }
        /// <summary>
        /// Zero-based index. The merge actor waits for indexes 0 to PageCount-1 and builds the
        /// output in that order.
        /// </summary>
        public int PageNumber { get; set; }

        public string PageImageFilename { get; set; }
        public string PagePdfFilename { get; set; }
        public string PageText { get; set; }


        // steps
        public enum PageProcessingStep
        {
            Osd,
            OptimizeImage,
            Ocr,
            DeliverForMerge
        }

        /// <summary>
        /// JobControlActor reads this to choose the next actor for the page.
        /// </summary>
        public PageProcessingStep NextStep { get; set; }

        // cache content
        public int TextOrientation { get; set; }

        public enum Orientation
        {
            PageUp,
            PageRight,
            PageDown,
            PageLeft
        }
    }

    public class DocMergeProcessObject
    {
        public BasicDocData DocData { get; set; }
        /// <summary>
        /// Keyed by PageNumber. A repeated page number replaces the earlier entry.
        /// </summary>
        public Dictionary<int, PageProgressMessage> PageProgressDictionary { get; set; }
    }
}
