/*
 * Splits a multi-page TIFF into one file per page in the temp folder and sends each page on to
 * orientation detection. Run first opens the TIFF to count its directories and read the
 * compression tag, which decides whether the page copies need extra tiffcp arguments. It then
 * calls tiffcp in process once per page and sends a PageProgressMessage for each copy. _pageCount
 * and _tiffCpReadArgs are actor state set afresh by each message.
 */
using System;
using System.Collections.Generic;
using Akka.Actor;
using IO = System.IO;

namespace cyravik.Ocr.Logic
{
    public class TiffSplitterActor : ReceiveActor
    {
        protected static log4net.ILog _log = log4net.LogManager.GetLogger("TifSplitter");
        int _pageCount = 0;
        List<String> _tiffCpReadArgs = null;

        public TiffSplitterActor()
        {
            Receive<SplitDocMessage>(msg =>
            {
                _log.InfoFormat("{0}: TifSplitter starts processing doc {1}", msg.DocData.ProcessGuid, msg.DocData.OriginalFilename);

                try
                {
                    Run(msg);
                }
                catch (Exception ex)
                {
                    ErrorMessage retMsg = new ErrorMessage()
                    {
                        Module = "TifSplitter",
                        DocData = msg.DocData,
                        Error = ex
                    };
                    Sender.Tell(retMsg);
                }
            });
        }

        private void Run(SplitDocMessage msg)
        {
            var bakFilePath = IO.Path.GetTempPath();

            using (var tiff = BitMiracle.LibTiff.Classic.Tiff.Open(msg.DocData.OriginalFilename, "r"))
            {
                // check number of directories within tif
                _pageCount = tiff.NumberOfDirectories();

                // check compression
                var tags = tiff.GetField(BitMiracle.LibTiff.Classic.TiffTag.COMPRESSION);
                // Compression is read from the directory that is current after opening, so the
                // first page's scheme decides the arguments for every page.
                var comp = (BitMiracle.LibTiff.Classic.Compression)tags[0].ToInt();

                switch (comp)
                {
                    case BitMiracle.LibTiff.Classic.Compression.NONE:
                    case BitMiracle.LibTiff.Classic.Compression.CCITTRLE:
                    case BitMiracle.LibTiff.Classic.Compression.CCITTFAX3:
                    case BitMiracle.LibTiff.Classic.Compression.CCITTFAX4:
                    case BitMiracle.LibTiff.Classic.Compression.LZW:
                    case BitMiracle.LibTiff.Classic.Compression.JPEG:
                    case BitMiracle.LibTiff.Classic.Compression.ADOBE_DEFLATE:
                    case BitMiracle.LibTiff.Classic.Compression.DEFLATE:
                        _tiffCpReadArgs = null;
                        break;

                    case BitMiracle.LibTiff.Classic.Compression.OJPEG:
                        // Old-style JPEG pages are written with tiffcp's -c option set to jpeg:r
                        // instead of being copied as they are.
                        _tiffCpReadArgs = new List<string>();
                        _tiffCpReadArgs.Add("-c");
                        _tiffCpReadArgs.Add("jpeg:r");
                        break;

                    default:
                        // Any other scheme stops the split before any page file is written or any
                        // message is sent.
                        throw new ApplicationException(string.Format("TIFF with compression scheme {0} is not supported!", comp.ToString()));
                }

                tiff.Close();
            }

            // Format and page count are set before any page is sent, since the merge waits for
            // PageCount pages.
            msg.DocData.OriginalFileFormat = FileFormat.Tif;
            msg.DocData.PageCount = _pageCount;

            for (int ctr = 0; ctr < _pageCount; ctr++)
            {
                _log.DebugFormat("File {0} Page {1}: Separating page", msg.DocData.ShortOriginalFileName, ctr);

                // Pages become <guid>_<page>.tif, for example <guid>_0.tif for the first page.
                var imageFilename = IO.Path.Combine(bakFilePath, string.Format("{0}_{1}.tif", msg.DocData.ProcessGuid, ctr));

                List<String> bmcArgs = new List<String>();
                if (_tiffCpReadArgs != null && _tiffCpReadArgs.Count > 0) bmcArgs.AddRange(_tiffCpReadArgs);
                // The source is passed as path,index so that tiffcp copies only that page's
                // directory.
                bmcArgs.Add(string.Format("{0},{1}", msg.DocData.OriginalFilename, ctr));
                bmcArgs.Add(imageFilename);

                // call the program with its arguments list
                BitMiracle.TiffCP.Program.Main(bmcArgs.ToArray());

                PageProgressMessage spMsg = new PageProgressMessage()
                {
                    DocData = msg.DocData,
                    PageNumber = ctr,
                    PagePdfFilename = null,
                    PageImageFilename = imageFilename,
                    PageText = null,
                    NextStep = PageProgressMessage.PageProcessingStep.Osd
                };
                // Each page is announced as soon as it is copied, with OSD as its next step.
                Sender.Tell(spMsg);
            }
        }
    }
}
