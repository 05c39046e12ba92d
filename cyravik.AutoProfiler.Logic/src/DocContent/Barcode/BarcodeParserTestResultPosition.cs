/*
 * Describes where a barcode sits on the page: four corner points, an angle and a bounding
 * rectangle.
 */
using System.Drawing;

namespace cyravik.AutoProfiler.Logic.DocContent.Barcode;

public class BarcodeParserTestResultPosition
{
    public Point LeftTop { get; set; }
    public Point RightTop { get; set; }
    public Point LeftBottom { get; set; }
    public Point RightBottom { get; set; }
    public double Angle { get; set; }
    public Rectangle Rectangle { get; set; }

    /// <summary>
    /// Orders the corners around the outline rather than in property order, so each point links to
    /// the next and the four points draw a closed shape.
    /// </summary>
    public Point[] GetPoints()
    {
        return
        [
            LeftTop, RightTop, RightBottom, LeftBottom,
        ];
    }
}
