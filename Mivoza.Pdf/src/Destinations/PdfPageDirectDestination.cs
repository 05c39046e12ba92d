/*
 * Targets a page object directly: slot 0 of the destination array holds the page's content stream
 * container, or a null object when no page is set. Top is converted between the value the caller
 * sees and the stored PDF coordinate using the page height. The Top setter also moves Left
 * according to page rotation.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Represents a direct destination on the page.
    /// </summary>
    public class PdfPageDirectDestination : PdfPageDestination
    {
        #region Variables

        private PdfPage page;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfPageDirectDestination class.
        /// </summary>
        public PdfPageDirectDestination()
            : base()
        {
            type = PdfDestinationType.PageDestination;
        }

        internal PdfPageDirectDestination(Core.Cos.PdfCosArray destinationArray)
            : base()
        {
            // The adopted array is used as it is and the page field stays null. For destinations
            // built this way, Page therefore reads null and Top is not converted.
            DestinationArray = destinationArray;
            type = PdfDestinationType.PageDestination;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets page.
        /// </summary>
        public PdfPage Page
        {
            get { return page; }
            set
            {
                // Casting to object compares references, so an overloaded equality operator on the
                // page type cannot affect the check. Assigning the same page again writes nothing.
                if ((object)page != (object)value)
                {
                    page = value;
                    if (page == null)
                    {
                        DestinationArray[0] = new PdfCosNull();
                    }
                    else
                    {
                        DestinationArray[0] = page.ContentStreamContainer;
                    }
                }
            }
        }

        public override double Top
        {
            get
            {
                double top = base.Top;
                if (Page != null)
                {
                    // With a page, the stored value counts from the bottom: on a page 792 high, a
                    // stored 692 reads as Top 100.
                    top = Page.Height - top;
                }

                return top;
            }
            set
            {
                double topValue = 0;
                double leftValue = Left;
                if (Page != null)
                {
                    // Rotation decides which stored coordinates take the value. At 0 the top is
                    // height minus value; at 90 the value goes to Left with top 0; at 180 Left
                    // becomes the width and the top keeps the value; at 270 the top is the width
                    // and Left is height minus value. Any other rotation stores top 0 and keeps
                    // Left.
                    switch (Page.Rotation)
                    {
                        case 0:
                            topValue = Page.Height - value;
                            break;
                        case 90:
                            leftValue = value;
                            topValue = 0;
                            break;
                        case 180:
                            leftValue = Page.Width;
                            topValue = value;
                            break;
                        case 270:
                            topValue = Page.Width;
                            leftValue = Page.Height - value;
                            break;
                    }
                }
                else
                {
                    topValue = value;
                }

                // Both writes go through the mode mapping, so in modes without a top or left slot
                // the matching write has no effect.
                base.Top = topValue;
                this.Left = leftValue;
            }
        }

        #endregion
    }
}
