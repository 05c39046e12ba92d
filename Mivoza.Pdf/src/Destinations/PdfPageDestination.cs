/*
 * Gives page destinations typed access to the destination array, whose layout depends on the mode
 * name in slot 1. Each coordinate property first reads ZoomMode and then maps itself to a slot for
 * that mode. XYZ is [page, /XYZ, left, top, zoom]; FitH and FitBH are [page, mode, top]; FitV and
 * FitBV are [page, mode, left]; FitR is [page, /FitR, left, bottom, right, top]; Fit and FitB
 * carry no coordinates. Changing ZoomMode resizes the array to the new layout.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// Represents base page destination.
    /// </summary>
    public abstract class PdfPageDestination : PdfDestination
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfPageDestination class.
        /// </summary>
        public PdfPageDestination()
            : base()
        { }

        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets destination view mode.
        /// </summary>
        public PdfDestinationZoomMode ZoomMode
        {
            get
            {
                // A missing or unrecognised mode name reads as XYZ. Names are compared with their
                // leading slash, the same form the setter writes.
                PdfDestinationZoomMode value = PdfDestinationZoomMode.XYZ;
                PdfCosName zoomName = DestinationArray[1] as PdfCosName;
                if (zoomName != null)
                {
                    switch (zoomName.Value)
                    {
                        case "/XYZ":
                            value = PdfDestinationZoomMode.XYZ;
                            break;
                        case "/Fit":
                            value = PdfDestinationZoomMode.Fit;
                            break;
                        case "/FitH":
                            value = PdfDestinationZoomMode.FitH;
                            break;
                        case "/FitV":
                            value = PdfDestinationZoomMode.FitV;
                            break;
                        case "/FitB":
                            value = PdfDestinationZoomMode.FitB;
                            break;
                        case "/FitR":
                            value = PdfDestinationZoomMode.FitR;
                            break;
                        case "/FitBH":
                            value = PdfDestinationZoomMode.FitBH;
                            break;
                        case "/FitBV":
                            value = PdfDestinationZoomMode.FitBV;
                            break;
                    }
                }

                return value;
            }
            set
            {
                // Only a real change rewrites the name and resizes the array. Values in slots that
                // survive are reused under the new layout, so an XYZ left in slot 2 becomes the
                // FitH top.
                if (value != ZoomMode)
                {
                    // The enum member's name becomes the PDF name, so FitBH gives /FitBH, which
                    // the getter maps back.
                    DestinationArray[1] = new PdfCosName("/" + value.ToString());
                    AdjustArrayLength();
                }
            }
        }

        /// <summary>
        /// Gets and sets top margin of the page when page is shown.
        /// </summary>
        public virtual double Top
        {
            get
            {
                double value = 0;
                // Top lives in slot 3 for XYZ, slot 2 for FitH and FitBH, and slot 5 for FitR. In
                // other modes it reads 0 and writes change nothing.
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                        value = DestinationArray.GetElementAsNumber(3);
                        break;
                    case PdfDestinationZoomMode.FitH:
                    case PdfDestinationZoomMode.FitBH:
                        value = DestinationArray.GetElementAsNumber(2);
                        break;
                    case PdfDestinationZoomMode.FitR:
                        value = DestinationArray.GetElementAsNumber(5);
                        break;
                }

                return value;
            }
            set
            {
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                        DestinationArray[3] = new PdfCosNumber(value);
                        break;
                    case PdfDestinationZoomMode.FitH:
                    case PdfDestinationZoomMode.FitBH:
                        DestinationArray[2] = new PdfCosNumber(value);
                        break;
                    case PdfDestinationZoomMode.FitR:
                        DestinationArray[5] = new PdfCosNumber(value);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets and sets left margin of the page when page is shown.
        /// </summary>
        public double Left
        {
            get
            {
                double value = 0;
                // Left uses slot 2 in every mode that has it. Fit, FitB, FitH and FitBH read 0 and
                // ignore writes.
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                    case PdfDestinationZoomMode.FitV:
                    case PdfDestinationZoomMode.FitR:
                    case PdfDestinationZoomMode.FitBV:
                        value = DestinationArray.GetElementAsNumber(2);
                        break;
                }

                return value;
            }
            set
            {
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                    case PdfDestinationZoomMode.FitV:
                    case PdfDestinationZoomMode.FitR:
                    case PdfDestinationZoomMode.FitBV:
                        DestinationArray[2] = new PdfCosNumber(value);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets and sets bottom margin of the page when page is shown.
        /// </summary>
        public double Bottom
        {
            get
            {
                double value = 0;
                // Bottom exists only in FitR, at slot 3; other modes read 0.
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.FitR:
                        value = DestinationArray.GetElementAsNumber(3);
                        break;
                }

                return value;
            }
            set
            {
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.FitR:
                        DestinationArray[3] = new PdfCosNumber(value);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets and sets right margin of the page when page is shown.
        /// </summary>
        public double Right
        {
            get
            {
                double value = 0;
                // Right exists only in FitR, at slot 4; other modes read 0.
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.FitR:
                        value = DestinationArray.GetElementAsNumber(4);
                        break;
                }

                return value;
            }
            set
            {
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.FitR:
                        DestinationArray[4] = new PdfCosNumber(value);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets and sets zoom value of the page when page is shown.
        /// </summary>
        public double Zoom
        {
            get
            {
                // The array holds a scale factor and the property shows a percentage: a stored 1.5
                // reads as 150. Outside XYZ the value is 0.
                double value = 0;
                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                        value = DestinationArray.GetElementAsNumber(4);
                        break;
                }

                return value * 100;
            }
            set
            {
                // Negative percentages are clamped to 0 before scaling, so setting -20 stores 0
                // and setting 150 stores 1.5.
                if (value < 0)
                {
                    value = 0;
                }

                switch (ZoomMode)
                {
                    case PdfDestinationZoomMode.XYZ:
                        DestinationArray[4] = new PdfCosNumber(value / 100);
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Trims, or pads with zeros, to the length the current mode needs: 5 for XYZ, 2 for Fit
        /// and FitB, 3 for the single-coordinate modes and 6 for FitR. Switching [p,/XYZ,0,792,1]
        /// to Fit leaves [p,/Fit]; switching that to FitR gives [p,/FitR,0,0,0,0].
        /// </summary>
        private void AdjustArrayLength()
        {
            switch (ZoomMode)
            {
                case PdfDestinationZoomMode.XYZ:
                    while (DestinationArray.Length > 5)
                    {
                        DestinationArray.RemoveAt(DestinationArray.Length - 1);
                    }

                    while (DestinationArray.Length < 5)
                    {
                        DestinationArray.Add(new PdfCosNumber(0));
                    }
                    break;
                case PdfDestinationZoomMode.Fit:
                case PdfDestinationZoomMode.FitB:
                    while (DestinationArray.Length > 2)
                    {
                        DestinationArray.RemoveAt(DestinationArray.Length - 1);
                    }
                    break;
                case PdfDestinationZoomMode.FitH:
                case PdfDestinationZoomMode.FitV:
                case PdfDestinationZoomMode.FitBH:
                case PdfDestinationZoomMode.FitBV:
                    while (DestinationArray.Length > 3)
                    {
                        DestinationArray.RemoveAt(DestinationArray.Length - 1);
                    }

                    while (DestinationArray.Length < 3)
                    {
                        DestinationArray.Add(new PdfCosNumber(0));
                    }
                    break;
                case PdfDestinationZoomMode.FitR:
                    // FitR has the longest layout, so it only pads and never trims.
                    while (DestinationArray.Length < 6)
                    {
                        DestinationArray.Add(new PdfCosNumber(0));
                    }
                    break;
            }
        }
    }
}
