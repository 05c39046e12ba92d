/*
 * Loads the viewer controls into a real WinForms form and checks what they show. The constructor
 * gives each test instance its own temporary folder and an 800×600 form, and Dispose releases
 * both. Show docks a control into that form, shows it and pumps messages. Pump keeps the message
 * loop turning while asynchronous work calls back into a control, and Find and All locate child
 * controls by name or by type. WriteTiff and Entry build a multi-page TIFF byte by byte.
 * Non-public handlers and helpers are reached through reflection.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using cyravik.Client.Viewer;
using cyravik.Client.Viewer.MailViewer;
using Xunit;

// WinForms keeps its state per process: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests
{
    /// <summary>
    /// The viewer controls of 045 in a real form (X display needed: xvfb-run).
    /// </summary>
    public class ViewerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this folder and the form below belong to a
        /// single test.
        /// </summary>
        private readonly string _dir;
        private readonly Form _form;

        public ViewerTests()
        {
            _dir = Path.Combine(Path.GetTempPath(), "cyravik-viewer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            _form = new Form { Width = 800, Height = 600 };
        }

        public void Dispose()
        {
            _form.Dispose();
            // Only an IOException during cleanup is caught, so a file still held open does not
            // fail the test.
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>Shows the control in the form and lets its Load handler run.</summary>
        private T Show<T>(T control) where T : Control
        {
            // Filling the 800×600 form gives the control a real size, so layout checks such as the
            // text-label width have something to compare against.
            control.Dock = DockStyle.Fill;
            _form.Controls.Add(control);
            _form.Show();
            Pump(200);
            return control;
        }

        private static void Pump(int milliseconds)
        {
            // DoEvents is called every 10 ms until the time is up, so queued messages and
            // callbacks from other threads are processed before the asserts run.
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        private static Control Find(Control root, string name)
        {
            // The search goes through all descendants and returns null when no control has the
            // name.
            return root.Controls.Find(name, true).FirstOrDefault();
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control root)
        {
            // Pre-order and depth-first, so each control is returned before its own children.
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control child in All(c)) yield return child;
            }
        }

        [Fact]
        public void MailViewer_ShowsHeaderBodyAndAttachmentsOfEml()
        {
            string eml = Path.Combine(_dir, "mail.eml");
            File.WriteAllText(eml,
                "From: Anna Example <anna@example.org>\r\n" +
                "To: Bob Example <bob@example.org>\r\n" +
                "Subject: Invoice 4711\r\n" +
                "Date: Mon, 07 Dec 2026 09:30:00 +0100\r\n" +
                "MIME-Version: 1.0\r\n" +
                "Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n" +
                "--b1\r\nContent-Type: text/plain; charset=utf-8\r\n\r\nPlease find the invoice attached.\r\n" +
                "--b1\r\nContent-Type: text/plain; name=\"invoice.txt\"\r\nContent-Disposition: attachment; filename=\"invoice.txt\"\r\n\r\n100 EUR\r\n" +
                "--b1--\r\n");

            // The viewer is shown first, so its controls exist before the mail is loaded.
            ctlMailViewer viewer = Show(new ctlMailViewer());
            viewer.fncShowOutlookMail(eml);

            Assert.Contains("anna@example.org", Find(viewer, "txtFrom").Text);
            Assert.Contains("bob@example.org", Find(viewer, "txtTo").Text);
            Assert.Equal("Invoice 4711", Find(viewer, "txtSubject").Text);
            Assert.Contains("Please find the invoice attached.", Find(viewer, "txtBody").Text);
            // The message has one text body and one part marked as an attachment, so the button
            // counts one.
            Assert.Equal("Attachments (1)", Find(viewer, "btnAttachments").Text);
        }

        [Fact]
        public void MailViewer_LabelsItsToAndCcLines()
        {
            ctlMailViewer viewer = Show(new ctlMailViewer());

            Assert.Equal("To:", Find(viewer, "lblTo").Text);
            Assert.Equal("Cc:", Find(viewer, "lblCC").Text);
        }

        [Fact]
        public void Viewer_ShowsPngInImageViewerWithOnePage()
        {
            string png = Path.Combine(_dir, "picture.png");
            // A 60×40 bitmap filled with a single colour gives a one-page image.
            using (Bitmap bmp = new Bitmap(60, 40))
            {
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.Blue);
                bmp.Save(png, ImageFormat.Png);
            }

            ctlViewer viewer = Show(new ctlViewer());
            viewer.FileName = png;
            Assert.True(viewer.fncLoadFile(true));
            Pump(500); // the default-zoom thread calls back into the control

            Control image = viewer.Controls.OfType<cyravik.Client.Viewer.ImageViewer.ImageViewer>().Single();
            Assert.True(image.Visible);
            ComboBox pages = All(viewer).OfType<ComboBox>().Single();
            // The page list holds only the page number 1.
            Assert.Equal(new object[] { 1 }, pages.Items.Cast<object>().ToArray());
            Assert.Contains(All(viewer).OfType<TextBox>(), t => t.Text == "1 page");

            viewer.fncUnLoadFile();
            // Unloading removes the image viewer from the control again.
            Assert.Empty(viewer.Controls.OfType<cyravik.Client.Viewer.ImageViewer.ImageViewer>());
        }

        [Fact]
        public void Viewer_RefusesUnknownExtensionWithMessage()
        {
            string file = Path.Combine(_dir, "data.xyz");
            File.WriteAllText(file, "x");

            ctlViewer viewer = Show(new ctlViewer());
            viewer.FileName = file;

            // An unknown extension makes the load return false and shows the information label in
            // place of a viewer.
            Assert.False(viewer.fncLoadFile(true));
            Label info = (Label)Find(viewer, "_lblInformation");
            Assert.True(info.Visible);
            Assert.Equal("This file format cannot be shown.", info.Text);
        }

        [Fact]
        public void Viewer_LaysOutTheNextFileAfterALoadWithoutFileName()
        {
            string txt = Path.Combine(_dir, "notes.txt");
            File.WriteAllText(txt, "text");

            ctlViewer viewer = Show(new ctlViewer());
            // This first load without a file name fails. The asserted width then shows that the
            // failure leaves no layout that keeps the next file's text label from filling the
            // control.
            Assert.False(viewer.fncLoadFile(true));
            viewer.FileName = txt;
            Assert.True(viewer.fncLoadFile(true));

            Assert.Equal(viewer.ClientSize.Width, Find(viewer, "_lblText").Width);
        }

        [Fact]
        public void ImageViewer_PagesThroughMultiPageTiffWithinItsPages()
        {
            string tif = Path.Combine(_dir, "scan.tif");
            // Three pages of 30×20 pixels.
            WriteTiff(tif, 3, 30, 20);

            cyravik.Client.Viewer.ImageViewer.ImageViewer viewer = Show(new cyravik.Client.Viewer.ImageViewer.ImageViewer());
            Assert.Equal(2, viewer.fncShowImage(Image.FromFile(tif))); // last zero-based page

            // The paging calls return one-based page numbers.
            Assert.Equal(1, viewer.PreviousPage());
            Assert.Equal(2, viewer.NextPage());
            Assert.Equal(3, viewer.LastPage());
            // Paging past either end stops there: NextPage on the last page stays at 3, and
            // GoToPage(99) and GoToPage(0) are held to 3 and 1.
            Assert.Equal(3, viewer.NextPage());
            Assert.Equal(3, viewer.GoToPage(99));
            Assert.Equal(1, viewer.GoToPage(0));
            Assert.Equal(2, viewer.GoToPage(2));
            Assert.Equal(1, viewer.FirstPage());
        }

        [Fact]
        public void ImageViewer_WheelScrollsDownFromTheCurrentPosition()
        {
            string png = Path.Combine(_dir, "large.png");
            using (Bitmap bmp = new Bitmap(2000, 2000)) bmp.Save(png, ImageFormat.Png);

            cyravik.Client.Viewer.ImageViewer.ImageViewer viewer = Show(new cyravik.Client.Viewer.ImageViewer.ImageViewer());
            viewer.fncShowImage(Image.FromFile(png));
            // Four zoom steps make the 2000×2000 image larger than the panel, so the panel can
            // scroll in both directions.
            for (int i = 0; i < 4; i++) viewer.ZoomIn();
            Pump(200); // painting sizes the scroll area for the zoom
            Panel panel = viewer.Controls.OfType<Panel>().Single();
            panel.AutoScrollPosition = new Point(300, 200); // as after a drag or the scrollbars

            // The wheel handler sits on the parent form; one notch down scrolls 24 pixels
            System.Reflection.MethodInfo wheel = viewer.GetType().GetMethod("ImageViewer_MouseWheel",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // A delta of -120 is one notch downward, and the form is passed as the sender.
            wheel.Invoke(viewer, new object[] { _form, new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120) });

            // The getter reports the offset as negative values, so setting (300, 200) reads back
            // as (-300, -200). After one notch the vertical offset is 224 = 200 + 24, which means
            // the scroll started from the current position and not from the top.
            Assert.Equal(new Point(-300, -224), panel.AutoScrollPosition);
        }

        /// <summary>Writes an uncompressed RGB TIFF with the given number of pages.</summary>
        private static void WriteTiff(string path, int pages, int width, int height)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // Four header bytes, then the int 8, which points to the first directory written
                // directly after them.
                w.Write(new byte[] { 0x49, 0x49, 42, 0 });
                w.Write(8);
                int dataSize = width * height * 3;
                for (int p = 0; p < pages; p++)
                {
                    // With 9 entries of 12 bytes each, the sample-size values follow the directory
                    // at ifd + 2 + 108 + 4, and the pixel data follow those three shorts. For the
                    // first page of 30×20: ifd 8, bitsOffset 122, dataOffset 128, dataSize 1800
                    // and nextIfd 1928, which is where the second page starts.
                    long ifd = w.BaseStream.Position;
                    const short entries = 9;
                    long bitsOffset = ifd + 2 + entries * 12 + 4;
                    long dataOffset = bitsOffset + 6;
                    // The last page writes 0 as the next-directory offset, which ends the chain of
                    // pages.
                    long nextIfd = p == pages - 1 ? 0 : dataOffset + dataSize;
                    w.Write(entries);
                    Entry(w, 256, 4, 1, width);
                    Entry(w, 257, 4, 1, height);
                    // The three 16-bit sample sizes do not fit in the 4-byte value field, so the
                    // entry points to them at bitsOffset instead.
                    Entry(w, 258, 3, 3, (int)bitsOffset);
                    Entry(w, 259, 3, 1, 1);
                    Entry(w, 262, 3, 1, 2);
                    Entry(w, 273, 4, 1, (int)dataOffset);
                    Entry(w, 277, 3, 1, 3);
                    Entry(w, 278, 4, 1, height);
                    Entry(w, 279, 4, 1, dataSize);
                    w.Write((int)nextIfd);
                    w.Write((short)8); w.Write((short)8); w.Write((short)8);
                    byte[] pixels = new byte[dataSize];
                    // Each page sets only one of the three bytes of every pixel, a different one
                    // per page, so the pages differ.
                    for (int i = 0; i < dataSize; i++) pixels[i] = (byte)(i % 3 == p % 3 ? 255 : 0);
                    w.Write(pixels);
                }
            }
        }

        private static void Entry(BinaryWriter w, short tag, short type, int count, int value)
        {
            w.Write(tag);
            w.Write(type);
            w.Write(count);
            // A single short value fills only half of the 4-byte value field, so a zero short pads
            // it and every entry stays 12 bytes long.
            if (type == 3 && count == 1) { w.Write((short)value); w.Write((short)0); }
            else w.Write(value);
        }

        [Fact]
        public void UniqueFileName_NumbersTakenNames()
        {
            // The plain name and the first numbered name are both taken.
            File.WriteAllText(Path.Combine(_dir, "report.txt"), "");
            File.WriteAllText(Path.Combine(_dir, "report(1).txt"), "");

            // GetUniqueFileName is internal; the mail viewer saves attachments under its names
            System.Reflection.MethodInfo unique = typeof(clsHelper).GetMethod("GetUniqueFileName",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                null, new[] { typeof(string), typeof(string), typeof(string) }, null);
            string name = (string)unique.Invoke(new clsHelper(), new object[] { _dir, "report", ".txt" });

            // Both report.txt and report(1).txt exist, so the next free number is 2.
            Assert.Equal(Path.Combine(_dir, "report(2).txt"), name);
        }
    }
}
