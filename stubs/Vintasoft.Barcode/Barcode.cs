// Stand-in for Vintasoft.Barcode: the reader types 014's barcode parser calls. Recognition is done by ZXing.Net;
// the registration call refuses every key (none is valid here), as an unregistered library would.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZXing;

namespace Vintasoft.Barcode
{
    [Flags]
    public enum BarcodeType : uint
    {
        None = 0,
        Unknown = 0,
        Codabar = 0x0001,
        Code128 = 0x0002,
        Code39 = 0x0004,
        Interleaved2Of5 = 0x0008,
        Industrial2Of5 = 0x0010,
        Matrix2of5 = 0x0020,
        EAN13 = 0x0040,
        UPCA = 0x0080,
        UPCE = 0x0100,
        UPCWithAddOn = 0x0200,
        ITF14 = 0x0400,
        CodeEmbedded = 0x0800,
        PDF417 = 0x1000,
        DataMatrix = 0x2000,
        QR = 0x4000
    }

    [Flags]
    public enum ScanDirection
    {
        None = 0,
        HorizontalLeftRight = 0x01,
        VerticalTopBottom = 0x02,
        HorizontalRightLeft = 0x04,
        VerticalBottomTop = 0x08,
        BackSlash = 0x10
    }

    public static class BarcodeGlobalSettings
    {
        public static string ServerName { get; set; }

        /// <summary>No key is known to this stand-in, so the registration is refused and the reader stays unregistered.</summary>
        public static void RegisterBarcodeReader(string userName, string email, string key)
        {
            System.Diagnostics.Trace.TraceWarning("Vintasoft.Barcode: registration for {0} refused.", userName);
        }
    }

    public class Region
    {
        public Point LeftTop { get; set; }
        public Point RightTop { get; set; }
        public Point LeftBottom { get; set; }
        public Point RightBottom { get; set; }
        public double Angle { get; set; }
        public Rectangle Rectangle { get; set; }
    }

    public interface IBarcodeInfo
    {
        string Value { get; }
        BarcodeType BarcodeType { get; }
        ScanDirection Direction { get; }
        Region Region { get; }
        int Confidence { get; }
        bool ShowNonDataFlagsInValue { get; set; }
    }

    internal class BarcodeInfo : IBarcodeInfo
    {
        public string Value { get; set; }
        public BarcodeType BarcodeType { get; set; }
        public ScanDirection Direction { get; set; }
        public Region Region { get; set; }
        public int Confidence { get; set; }
        public bool ShowNonDataFlagsInValue { get; set; }
    }

    public class ReaderSettings
    {
        public bool InvertImageColors { get; set; }
        public ScanDirection ScanDirection { get; set; }
        public int ScanInterval { get; set; }
        public int ExpectedBarcodes { get; set; }
        public bool AutomaticRecognition { get; set; }
        public BarcodeType ScanBarcodeTypes { get; set; }
    }

    public class BarcodeReader : IDisposable
    {
        private static readonly Dictionary<BarcodeType, BarcodeFormat> Formats = new Dictionary<BarcodeType, BarcodeFormat>
        {
            { BarcodeType.Codabar, BarcodeFormat.CODABAR },
            { BarcodeType.Code128, BarcodeFormat.CODE_128 },
            { BarcodeType.Code39, BarcodeFormat.CODE_39 },
            { BarcodeType.Interleaved2Of5, BarcodeFormat.ITF },
            { BarcodeType.ITF14, BarcodeFormat.ITF },
            { BarcodeType.EAN13, BarcodeFormat.EAN_13 },
            { BarcodeType.UPCA, BarcodeFormat.UPC_A },
            { BarcodeType.UPCE, BarcodeFormat.UPC_E },
            { BarcodeType.UPCWithAddOn, BarcodeFormat.UPC_EAN_EXTENSION },
            { BarcodeType.PDF417, BarcodeFormat.PDF_417 },
            { BarcodeType.DataMatrix, BarcodeFormat.DATA_MATRIX },
            { BarcodeType.QR, BarcodeFormat.QR_CODE }
        };

        public ReaderSettings Settings { get; } = new ReaderSettings();

        public IBarcodeInfo[] ReadBarcodes(Image image)
        {
            var formats = Formats.Where(f => Settings.AutomaticRecognition || Settings.ScanBarcodeTypes.HasFlag(f.Key) && f.Key != BarcodeType.None)
                .Select(f => f.Value).Distinct().ToList();
            // No type to look for: nothing is read (an empty format list would make ZXing try every format).
            if (formats.Count == 0)
                return new IBarcodeInfo[0];
            var reader = new ZXing.BarcodeReader
            {
                AutoRotate = (Settings.ScanDirection & (ScanDirection.VerticalTopBottom | ScanDirection.VerticalBottomTop | ScanDirection.BackSlash)) != 0,
                TryInverted = Settings.InvertImageColors
            };
            reader.Options.TryHarder = true;
            reader.Options.PossibleFormats = formats;

            using (var bitmap = new Bitmap(image))
            {
                Result[] results = reader.DecodeMultiple(bitmap) ?? new Result[0];
                int max = Settings.ExpectedBarcodes > 0 ? Settings.ExpectedBarcodes : int.MaxValue;
                return results.Take(max).Select(ToInfo).ToArray();
            }
        }

        private static IBarcodeInfo ToInfo(Result r)
        {
            BarcodeType type = Formats.Where(f => f.Value == r.BarcodeFormat).Select(f => f.Key).FirstOrDefault();
            var points = (r.ResultPoints ?? new ResultPoint[0]).Where(p => p != null).ToArray();
            var region = new Region();
            var direction = ScanDirection.HorizontalLeftRight;
            if (points.Length > 0)
            {
                int left = (int)points.Min(p => p.X), right = (int)points.Max(p => p.X);
                int top = (int)points.Min(p => p.Y), bottom = (int)points.Max(p => p.Y);
                region.Rectangle = Rectangle.FromLTRB(left, top, Math.Max(right, left + 1), Math.Max(bottom, top + 1));
                region.LeftTop = new Point(left, top);
                region.RightTop = new Point(right, top);
                region.LeftBottom = new Point(left, bottom);
                region.RightBottom = new Point(right, bottom);
                if (points.Length == 2)
                {
                    // 1D results carry the start and end of the scan line: their order gives the reading direction.
                    float dx = points[1].X - points[0].X, dy = points[1].Y - points[0].Y;
                    region.Angle = Math.Atan2(dy, dx) * 180 / Math.PI;
                    if (Math.Abs(dx) >= Math.Abs(dy))
                        direction = dx >= 0 ? ScanDirection.HorizontalLeftRight : ScanDirection.HorizontalRightLeft;
                    else
                        direction = dy >= 0 ? ScanDirection.VerticalTopBottom : ScanDirection.VerticalBottomTop;
                }
            }
            return new BarcodeInfo { Value = r.Text, BarcodeType = type, Direction = direction, Region = region, Confidence = 100 };
        }

        public void Dispose()
        {
        }
    }
}
