/*
 * Displays a possibly multi-page image in a double-buffered, auto-scrolling panel that is created
 * on Load, with zoom, rotation, page navigation, panning and printing. fncShowImage takes the
 * image, corrects it from its Exif orientation, keeps a clone in img_bak and fits it to the panel.
 * Page changes reload img from that clone and select a frame. Every zoom or rotate step changes
 * Zoom or img and invalidates the panel; the paint handler then clamps Zoom, recomputes the
 * resolution aspect factor and scroll extent, and draws. Mouse handlers pan or zoom depending on
 * the view mode, and printing sends the chosen page range from img_bak.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace cyravik.Client.Viewer.ImageViewer
{
    public class ImageViewer : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Starts as a 1x1 placeholder so img is non-null before fncShowImage; it then becomes the
        /// image passed in, which Dispose later releases.
        /// </summary>
        private System.Drawing.Image img = new System.Drawing.Bitmap(1, 1);
        /// <summary>
        /// Orientation-corrected copy of the shown image; page navigation clones from it and
        /// printing draws from it, so user rotations never reach it.
        /// </summary>
        private System.Drawing.Image img_bak = new System.Drawing.Bitmap(1, 1);
        /// <summary>
        /// Scale from image pixels to panel pixels; the paint handler clamps it to 0.02..5.
        /// </summary>
        private double Zoom = 0.5;
        /// <summary>
        /// Zero-based index of the shown frame; the navigation methods return it plus one.
        /// </summary>
        private int CurrentPage = 0;
        private int TotalPages = 0;
        #region Private Properties
        private enum ViewModes
        {
            Zoom = 0,
            Pan = 1
        }
        /// <summary>
        /// Decides what a left press on the panel does: start a pan, or zoom toward the clicked
        /// quadrant.
        /// </summary>
        private ImageViewer.ViewModes ViewMode = ImageViewer.ViewModes.Pan;
        /// <summary>
        /// Mouse-down point and the positive scroll offset at that moment; MouseMove measures the
        /// drag from these.
        /// </summary>
        private int ClickX = 0;
        private int ClickY = 0;
        private int AutoScrollOriginX = 0;
        private int AutoScrollOriginY = 0;
        private bool Panning = false;
        private bool Zooming = false;
        /// <summary>
        /// Horizontal over vertical resolution of img, set on every paint and also reused when
        /// printing.
        /// </summary>
        private float resolutionFactor = 1.0F;
        #endregion
        public ImageViewer()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Left empty, so this control raises no MouseWheel event of its own; wheel scrolling comes
        /// from the parent form's event hooked in ImageViewer_Load.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {

        }

       

        /// <summary>
        /// Besides the components, releases the current image, including one handed in through
        /// fncShowImage, and its backup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                if (img != null)
                    img.Dispose();
                if (img_bak != null)
                    img_bak.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "ImageViewer";
            this.Size = new Size(680, 184);
            this.Load += new System.EventHandler(this.ImageViewer_Load);
        }
        #endregion
        #region PanelScrollable
        private PanelDoubleBuffer pnlImage;
        /// <summary>
        /// The panel is created only here, so pnlImage is null until Load and methods that touch it
        /// need the control loaded. The panel stays hidden while it is configured and wired. The
        /// wheel handler goes on the containing form, and only if one is found at this moment.
        /// </summary>
        private void ImageViewer_Load(object sender, EventArgs e)
        {
            pnlImage = new PanelDoubleBuffer();
            pnlImage.Anchor = (AnchorStyles.Top | AnchorStyles.Left);

            pnlImage.Visible = false;
            pnlImage.BackColor = Color.White;
            pnlImage.Dock = DockStyle.Fill;
            pnlImage.AutoScroll = true;
            this.Controls.Add(pnlImage);
            pnlImage.Paint += new PaintEventHandler(this.pnlImage_Paint);
            pnlImage.MouseDown += new MouseEventHandler(this.pnlImage_MouseDown);
            pnlImage.MouseMove += new MouseEventHandler(this.pnlImage_MouseMove);
            pnlImage.MouseUp += new MouseEventHandler(pnlImage_MouseUp);
            Form ParentForm = FindForm();
            if (ParentForm != null)
            {
                ParentForm.MouseWheel +=new MouseEventHandler(ImageViewer_MouseWheel);
            }
            pnlImage.Visible = true;
        }

        /// <summary>
        /// AutoScrollPosition reads back negative offsets but is set with positive ones, hence
        /// Math.Abs. Each wheel step moves Delta/5 pixels: with Y at -300 and Delta 120 the new Y
        /// is 300 - 24 = 276, scrolling up, while Delta -120 gives 324. The resulting vertical
        /// offset is also stored in AutoScrollOriginY.
        /// </summary>
        private void ImageViewer_MouseWheel(object sender, MouseEventArgs e)
        {
            if (pnlImage.Bounds.Contains(e.X, e.Y))
            {
                Point p = new Point(Math.Abs(pnlImage.AutoScrollPosition.X), Math.Abs(pnlImage.AutoScrollPosition.Y) - (e.Delta / 5));
                pnlImage.AutoScrollPosition = p;
                AutoScrollOriginY = Math.Abs(pnlImage.AutoScrollPosition.Y);
            }
        }
        #endregion
        #region PublicFunctions
        /// <summary>
        /// Takes ownership of the image, applies its Exif orientation and drops that tag, clones
        /// the result into img_bak, then shows frame 0 fitted to the panel. Returns the last
        /// zero-based page index, for example 2 for a three-page image.
        /// </summary>
        public int fncShowImage(Image _img)
        {
            img = _img;
            // Get the Orientation Tag from the Exif metadata
            if (Array.IndexOf(img.PropertyIdList, 274) > -1)
            {
                // The first byte of the tag value is read as the orientation; values outside 1..8
                // leave the image as stored, but the tag is still removed.
                int orientation = (int)img.GetPropertyItem(274).Value[0];
                // Rotate or flip the image based on the value of the orientation tag
                switch (orientation)
                {
                    case 1:
                        // No rotation required.
                        break;
                    case 2:
                        img.RotateFlip(RotateFlipType.RotateNoneFlipX);
                        break;
                    case 3:
                        img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        break;
                    case 4:
                        img.RotateFlip(RotateFlipType.Rotate180FlipX);
                        break;
                    case 5:
                        img.RotateFlip(RotateFlipType.Rotate90FlipX);
                        break;
                    case 6:
                        img.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                    case 7:
                        img.RotateFlip(RotateFlipType.Rotate270FlipX);
                        break;
                    case 8:
                        img.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        break;
                }
                // This EXIF data is now invalid and should be removed.
                img.RemovePropertyItem(274);
            }
            // Cloned after the orientation correction, so every later reload from img_bak shows
            // the image upright.
            img_bak = (Image)img.Clone();
            // Set Current Page
            CurrentPage = 0;
            // Set Total Pages
            TotalPages = img.GetFrameCount(FrameDimension.Page);
            // Load Current Page
            img.SelectActiveFrame(FrameDimension.Page, CurrentPage);
            ZoomToFit();
            return TotalPages - 1;

        }
        public double GetZoom()
        {
            return Zoom;
        }

        #endregion
        #region PrivateFunction
        /// <summary>
        /// Clamps Zoom to 0.02..5 before use, so ZoomIn and ZoomOut may overshoot Zoom but never
        /// draw beyond that range. The image is drawn at the panel's negative scroll position, so
        /// scrolling shifts it, and it is outlined in black.
        /// </summary>
        private void pnlImage_Paint(object sender, PaintEventArgs e)
        {
            if (Zoom > 5)
                Zoom = 5;
            if (Zoom < .02)
                Zoom = .02;
            Graphics g = e.Graphics;
            resolutionFactor = (float)img.HorizontalResolution / (float)img.VerticalResolution;
            // Recomputes the scroll extent with the current Zoom. The zoom methods call
            // SetAutoScrollSize before they change Zoom, so this call is what brings the extent up
            // to date.
            SetAutoScrollSize();

            Rectangle DestRect = Rectangle.Empty;
            // Compensates unequal resolutions by stretching one axis. At 200x100 dpi the factor is
            // 2, so a 1000x500 image at Zoom 0.5 draws as 500x500. At 100x200 dpi the factor is
            // 0.5 and it draws as 1000x250.
            if (resolutionFactor > 1.0F)
            {
                DestRect = new Rectangle(pnlImage.AutoScrollPosition.X, pnlImage.AutoScrollPosition.Y, (int)(img.Width * Zoom), (int)(img.Height * Zoom * resolutionFactor));
            }
            else
            {
                DestRect = new Rectangle(pnlImage.AutoScrollPosition.X, pnlImage.AutoScrollPosition.Y, (int)(img.Width * Zoom / resolutionFactor), (int)(img.Height * Zoom));
            }
            g.DrawImage(img, DestRect);
            g.DrawRectangle(Pens.Black, DestRect);


        }
        /// <summary>
        /// Zooms in one step, then moves the view 200/Zoom pixels toward the clicked quadrant,
        /// measured from the panel centre. With Zoom 1 after the step and scroll X at 300, a click
        /// left of centre scrolls X to 100 and one right of it to 500. A click exactly on either
        /// centre line matches no branch and leaves the scroll position as it was.
        /// </summary>
        public void ZoomToRegion(Point zoomPoint)
        {
            if (img != null)
            {
                ZoomIn();
                // Integer halves of the panel size, widened to double.
                double ControlHalfY = pnlImage.Height / 2;
                double ControlHalfX = pnlImage.Width / 2;
                #region Positive Ys
                int lX = Convert.ToInt32(Math.Abs(pnlImage.AutoScrollPosition.X) + 200 / Zoom);
                int Rx = Convert.ToInt32(Math.Abs(pnlImage.AutoScrollPosition.X) - 200 / Zoom);
                int tY = Convert.ToInt32(Math.Abs(pnlImage.AutoScrollPosition.Y) + 200 / Zoom);
                int bY = Convert.ToInt32(Math.Abs(pnlImage.AutoScrollPosition.Y) - 200 / Zoom);
                #endregion
                if (zoomPoint.X < ControlHalfX && zoomPoint.Y < ControlHalfY)
                    pnlImage.AutoScrollPosition = new Point(Rx, bY);
                if (zoomPoint.X < ControlHalfX && zoomPoint.Y > ControlHalfY)
                    pnlImage.AutoScrollPosition = new Point(Rx, tY);
                if (zoomPoint.X > ControlHalfX && zoomPoint.Y > ControlHalfY)
                    pnlImage.AutoScrollPosition = new Point(lX, tY);
                if (zoomPoint.X > ControlHalfX && zoomPoint.Y < ControlHalfY)
                    pnlImage.AutoScrollPosition = new Point(lX, bY);
            }
        }
        /// <summary>
        /// Makes the image width fill the panel's client width: a 600-pixel panel and a 1200-pixel
        /// image give 0.5. The resolution factor is not included.
        /// </summary>
        public void ZoomToWidth()
        {
            if (img != null)
            {
                SetAutoScrollSize();
                Zoom = (double)pnlImage.ClientSize.Width / img.Width;
                pnlImage.Invalidate();
            }
        }
        /// <summary>
        /// Height counterpart of ZoomToWidth.
        /// </summary>
        public void ZoomToHeight()
        {
            if (img != null)
            {
                SetAutoScrollSize();
                Zoom = (double)pnlImage.ClientSize.Height / img.Height;
                pnlImage.Invalidate();
            }
        }
        /// <summary>
        /// Takes the smaller of the two ratios so the whole image fits: a 600x400 panel and a
        /// 1200x1600 image give min(0.25, 0.5) = 0.25.
        /// </summary>
        public void ZoomToFit()
        {
            if (img != null)
            {
                SetAutoScrollSize();
                double ZoomY = (double)pnlImage.ClientSize.Height / img.Height;
                double ZoomX = (double)pnlImage.ClientSize.Width / img.Width;
                Zoom = Math.Min(ZoomY, ZoomX);
                pnlImage.Invalidate();
            }
        }
        /// <summary>
        /// Multiplies by 1.5, so 0.5 becomes 0.75 and then 1.125; the paint handler caps Zoom at 5.
        /// </summary>
        public void ZoomIn()
        {
            if (img != null)
            {
                Zoom *= 1.5;
                pnlImage.Invalidate();
            }
        }
        /// <summary>
        /// Divides by 1.5; the paint handler keeps Zoom at no less than 0.02.
        /// </summary>
        public void ZoomOut()
        {
            if (img != null)
            {
                Zoom /= 1.5;
                pnlImage.Invalidate();
            }
        }
        /// <summary>
        /// Turns img a quarter turn counterclockwise in place, swapping its width and height.
        /// img_bak is untouched, so the next page change that reloads from it undoes the turn.
        /// </summary>
        public void RotateLeft()
        {
            if (img != null)
            {
                SetAutoScrollSize();
                img.RotateFlip(RotateFlipType.Rotate270FlipNone);
                pnlImage.Invalidate();
            }
        }
        /// <summary>
        /// Clockwise counterpart of RotateLeft.
        /// </summary>
        public void RotateRight()
        {
            if (img != null)
            {
                SetAutoScrollSize();
                img.RotateFlip(RotateFlipType.Rotate90FlipNone);
                pnlImage.Invalidate();
            }

        }
        /// <summary>
        /// Unless already on the first page, replaces img with a fresh clone of img_bak, which
        /// drops any rotation, selects frame 0 and fits to width. Returns the one-based page
        /// number.
        /// </summary>
        public int FirstPage()
        {
            if ((img != null) && (CurrentPage != 0))
            {
                img.Dispose();
                img = (Image)img_bak.Clone();
                // Load First Page
                img.SelectActiveFrame(FrameDimension.Page, 0);
                // Set Current Page
                CurrentPage = 0;
                ZoomToWidth();
            }
            return CurrentPage + 1;
        }
        /// <summary>
        /// Steps back one frame through the same reload from img_bak; on the first page it only
        /// returns 1.
        /// </summary>
        public int PreviousPage()
        {
            if (img != null)
            {
                if (CurrentPage > 0)
                {
                    img.Dispose();
                    img = (Image)img_bak.Clone();
                    // Set Current Page
                    CurrentPage -= 1;
                    // Load Current Page
                    img.SelectActiveFrame(FrameDimension.Page, CurrentPage);
                    ZoomToWidth();
                }
            }
            return CurrentPage + 1;
        }
        /// <summary>
        /// Steps forward one frame; at index TotalPages - 1 it returns the current number and
        /// changes nothing.
        /// </summary>
        public int NextPage()
        {
            if (img != null)
            {
                if (CurrentPage < (TotalPages - 1))
                {
                    img.Dispose();
                    img = (Image)img_bak.Clone();
                    // Set Current Page
                    CurrentPage += 1;
                    // Load Current Page
                    img.SelectActiveFrame(FrameDimension.Page, CurrentPage);
                    ZoomToWidth();
                }
            }
            return CurrentPage + 1;
        }
        /// <summary>
        /// Jumps to the last frame, reloading from img_bak unless it is already shown.
        /// </summary>
        public int LastPage()
        {
            if ((img != null) && (CurrentPage != (TotalPages - 1)))
            {
                img.Dispose();
                img = (Image)img_bak.Clone();
                // Load Last Page
                img.SelectActiveFrame(FrameDimension.Page, TotalPages - 1);
                // Set Current Page
                CurrentPage = TotalPages - 1;
                ZoomToWidth();
            }
            return CurrentPage + 1;
        }
        /// <summary>
        /// Takes a one-based page and clamps it into 0..TotalPages-1: with four pages, 10 becomes
        /// index 3, and 0 or less becomes 0. The frame is selected on the current img without
        /// reloading from img_bak.
        /// </summary>
        public int GoToPage(int Page)
        {
            int NewPage
                = Page - 1;
            if (Page > TotalPages)
                NewPage = TotalPages - 1;
            if (NewPage < 0)
                NewPage = 0;
            if ((img != null) && (CurrentPage != NewPage))
            {
                img.SelectActiveFrame(FrameDimension.Page, NewPage);
                CurrentPage = NewPage;
                ZoomToWidth();
            }
            return CurrentPage + 1;
        }
        /// <summary>
        /// Both mode setters use pnlImage, so they need the control to have loaded; the cursor
        /// shows the active mode.
        /// </summary>
        public void SetPanMode()
        {
            ViewMode = ImageViewer.ViewModes.Pan;
            pnlImage.Cursor = Cursors.Hand;
        }
        public void SetZoomMode()
        {
            ViewMode = ImageViewer.ViewModes.Zoom;
            pnlImage.Cursor = Cursors.Cross;
        }
        /// <summary>
        /// Sizes the scrollable area to the drawn image, using the same axis stretch as the paint
        /// handler. Any exception, such as pnlImage not existing yet, is swallowed and the previous
        /// extent stays.
        /// </summary>
        private void SetAutoScrollSize()
        {
            try
            {
                if (img != null)
                {
                    if (resolutionFactor > 1.0F)
                    {
                        pnlImage.AutoScrollMinSize = new System.Drawing.Size((int)(img.Width * Zoom), (int)(img.Height * Zoom * resolutionFactor));
                    }
                    else
                    {
                        pnlImage.AutoScrollMinSize = new System.Drawing.Size((int)(img.Width * Zoom / resolutionFactor), (int)(img.Height * Zoom));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// In Pan mode, a left press stores the cursor and the current positive scroll offset and
        /// starts panning. In Zoom mode, a left press zooms toward the clicked quadrant and a right
        /// press zooms out.
        /// </summary>
        private void pnlImage_MouseDown(object sender, MouseEventArgs e)
        {
            switch (ViewMode)
            {
                case ImageViewer.ViewModes.Pan:
                    {
                        if (e.Button == MouseButtons.Left)
                        {
                            ClickX = e.X;
                            ClickY = e.Y;
                            AutoScrollOriginX = Math.Abs(pnlImage.AutoScrollPosition.X);
                            AutoScrollOriginY = Math.Abs(pnlImage.AutoScrollPosition.Y);
                            Panning = true;
                        }

                        break;
                    }
                case ImageViewer.ViewModes.Zoom:
                    {
                        if (e.Button == MouseButtons.Left)
                        {
                            ClickX = e.X;
                            ClickY = e.Y;
                            ZoomToRegion(new Point(e.X, e.Y));
                        }
                        if (e.Button == MouseButtons.Right)
                        {
                            ZoomOut();
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// While the left button is held in Pan mode, sets the scroll offset to the stored origin
        /// minus the drag distance. With origin 200, a press at x 100 and the cursor at x 150, the
        /// offset becomes 150, so the image follows the cursor.
        /// </summary>
        private void pnlImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                switch (ViewMode)
                {
                    case ImageViewer.ViewModes.Pan:
                        {
                            if (e.Button == MouseButtons.Left)
                            {
                                if (Panning)
                                {
                                    int OriginX = (int)(e.X - ClickX);
                                    int OriginY = (int)(e.Y - ClickY);
                                    int AutoScrollPosX = (int)(AutoScrollOriginX - OriginX);
                                    int AutoScrollPosY = (int)(AutoScrollOriginY - OriginY);
                                    Point P = new Point(AutoScrollPosX, AutoScrollPosY);
                                    pnlImage.AutoScrollPosition = P;
                                }
                            }
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Releasing any button ends a pan.
        /// </summary>
        private void pnlImage_MouseUp(object sender, MouseEventArgs e)
        {
            Panning = false;
        }
        #endregion
        #region Printing
        /// <summary>
        /// Needs a shown image, and a Parent for the document name. The dialog allows pages
        /// 1..TotalPages; a chosen range sets the start and end pages, and any other choice prints
        /// all pages. CurrentPrintPage is set to -1 so the first PrintPage event knows to begin at
        /// StartPrintPage. The handler is added to a new PrintDocument on each call, so it runs
        /// once per page. Exceptions from printing are swallowed.
        /// </summary>
        public void PrintActiveDocument()
        {
            if ((img_bak != null) && (TotalPages != 0))
            {
                PrintDialog p = new PrintDialog();
                PrintDocument pd = new PrintDocument();
                pd.DocumentName = "cyravik - " + Parent.Text;
                p.Document = pd;
                p.AllowSomePages = true;
                p.PrinterSettings.MinimumPage = 1;
                p.PrinterSettings.FromPage = 1;
                p.PrinterSettings.MaximumPage = TotalPages;
                p.PrinterSettings.ToPage = TotalPages;
                if (p.ShowDialog(this) == DialogResult.OK)
                {
                    pd.PrinterSettings = p.PrinterSettings;
                    switch (p.PrinterSettings.PrintRange)
                    {
                        case PrintRange.SomePages:
                            StartPrintPage
                                = p.PrinterSettings.FromPage;
                            EndPrintPage
                            = p.PrinterSettings.ToPage;
                            break;
                        default:
                            StartPrintPage = 1;
                            EndPrintPage = TotalPages;
                            break;
                    }
                    try
                    {
                        CurrentPrintPage = -1;
                        pd.PrintPage += new PrintPageEventHandler(p_img_PrintPage);
                        pd.Print();
                    }
                    catch
                    {
                    }
                }
            }
        }
        private int StartPrintPage = 0;
        private int EndPrintPage = 0;
        private int CurrentPrintPage = 0;
        /// <summary>
        /// Runs once per printed page: the first call selects StartPrintPage and each later call
        /// advances by one. Frames are selected on img_bak, so the frame index is the page minus
        /// one. For pages 2 to 4 the calls print 2, 3 and 4, and HasMorePages turns false on the
        /// third call.
        /// </summary>
        private void p_img_PrintPage(object sender, PrintPageEventArgs ppea)
        {
            switch (CurrentPrintPage)
            {
                case -1:
                    CurrentPrintPage = StartPrintPage;
                    img_bak.SelectActiveFrame(FrameDimension.Page, CurrentPrintPage - 1);
                    break;
                default:
                    if (CurrentPrintPage <= EndPrintPage)
                    {
                        CurrentPrintPage += 1;
                        img_bak.SelectActiveFrame(FrameDimension.Page, CurrentPrintPage - 1);
                    }
                    break;
            }
            //  Calculate Zoom
            IntPtr MyIntPrt
                = ppea.Graphics.GetHdc();
            // HORZRES
            float hardMarginX
                = Win32Imports.GetDeviceCaps(MyIntPrt, 8) - 80;
            // VERTRES
            float hardMarginY
                = Win32Imports.GetDeviceCaps(MyIntPrt, 10) - 80;

            // The printable width and height in device pixels, each less 80, bound the image,
            // which is then drawn at 80,80 once PageUnit is set to pixels.
            ppea.Graphics.ReleaseHdc(MyIntPrt);
            float ZoomY
                = (float)hardMarginY / img_bak.Height;
            float ZoomX
                = (float)hardMarginX / img_bak.Width;
            // Fits the page the way ZoomToFit fits the panel: a printable area of 4720x6520 and a
            // 1180x1630 image give 4 on both axes.
            float ZoomPrint
                = Math.Min(ZoomY, ZoomX);
            // Calculate Print Destination
            // Calculate Dest Rect
            RectangleF DestRect = RectangleF.Empty;
            // Applies the same axis stretch as on screen, using resolutionFactor as last set by
            // the paint handler rather than one computed for img_bak.
            if (resolutionFactor > 1.0F)
            {
                DestRect = new RectangleF(80.0F, 80.0F, img_bak.Width * ZoomPrint, img_bak.Height * ZoomPrint * resolutionFactor);
            }
            else
            {
                DestRect = new RectangleF(80.0F, 80.0F, img_bak.Width * ZoomPrint / resolutionFactor, img_bak.Height * ZoomPrint);
            }
            ppea.Graphics.PageUnit = GraphicsUnit.Pixel;
            ppea.Graphics.DrawImage(img_bak, DestRect);
            if (CurrentPrintPage < EndPrintPage)
                ppea.HasMorePages = true;
            else
                ppea.HasMorePages = false;
        }
        #endregion

    }
    /// <summary>
    /// Panel that repaints on every resize and paints fully into an off-screen buffer, avoiding
    /// flicker while zooming and panning.
    /// </summary>
    public class PanelDoubleBuffer : System.Windows.Forms.Panel
    {
        public PanelDoubleBuffer()
        {
            this.ResizeRedraw = true;
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
        }
    }
}
