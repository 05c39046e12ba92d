/*
 * Lists the fourteen standard stamp names as string constants and tells whether a given name is
 * one of them. The private constructor means the class is used only through its constants and its
 * static check. PdfRubberStampAnnotation calls IsDefault to decide whether a stamp name is stored
 * unescaped, and whether a change of name, opacity or rectangle redraws its generated appearance.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// Defines rubber stamp annotation image names for logical name that specifies stamp image appearance.
    /// </summary>
    public class PdfRubberStampAnnotationName
    {
        // Keys.
        public const string Approved = "Approved";
        /// <summary>
        /// The values carry no leading slash, and StampName adds "/" when it writes a name into the
        /// dictionary.
        /// </summary>
        public const string AsIs = "AsIs";
        public const string Confidential = "Confidential";
        public const string Departmental = "Departmental";
        /// <summary>
        /// Draft matches the name that the public PdfRubberStampAnnotation constructor writes by
        /// default.
        /// </summary>
        public const string Draft = "Draft";
        public const string Experimental = "Experimental";
        public const string Expired = "Expired";
        public const string Final = "Final";
        public const string ForComment = "ForComment";
        public const string ForPublicRelease = "ForPublicRelease";
        public const string NotApproved = "NotApproved";
        public const string NotForPublicRelease = "NotForPublicRelease";
        public const string Sold = "Sold";
        public const string TopSecret = "TopSecret";

        /// <summary>
        /// Null constructor.
        /// </summary>
        private PdfRubberStampAnnotationName() : base()
        {
        }

        /// <summary>
        /// Checks whether name specifies one of default images.
        /// </summary>
        internal static bool IsDefault(string name)
        {
            // Starts false, so any name that matches no case, including null, returns false; a
            // switch on a null string matches no case and does not throw.
            bool retVal = false;
            // Matching is exact and case-sensitive, so "draft" or "Draft " is treated as a custom
            // name: StampName escapes it and does not redraw.
            switch (name)
            {
                case Approved:
                {
                    retVal = true;
                    break;
                }
                case AsIs:
                {
                    retVal = true;
                    break;
                }
                case Confidential:
                {
                    retVal = true;
                    break;
                }
                case Departmental:
                {
                    retVal = true;
                    break;
                }
                case Draft:
                {
                    retVal = true;
                    break;
                }
                case Experimental:
                {
                    retVal = true;
                    break;
                }
                case Expired:
                {
                    retVal = true;
                    break;
                }
                case Final:
                {
                    retVal = true;
                    break;
                }
                case ForComment:
                {
                    retVal = true;
                    break;
                }
                case ForPublicRelease:
                {
                    retVal = true;
                    break;
                }
                case NotApproved:
                {
                    retVal = true;
                    break;
                }
                case NotForPublicRelease:
                {
                    retVal = true;
                    break;
                }
                case Sold:
                {
                    retVal = true;
                    break;
                }
                case TopSecret:
                {
                    retVal = true;
                    break;
                }
            }

            // Every listed case sets true, so the result only says whether the name is in the list
            // and not which one it is.
            return retVal;
        }
    }
}
