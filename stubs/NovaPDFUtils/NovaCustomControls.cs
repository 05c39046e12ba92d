// Stand-in for NovaPDFUtils.NovaCustomControls.TextFormatter (novaPDF SDK utilities): the control that
// draws a text watermark. The SDK lays out and draws the text; this one carries an empty text geometry.
using System.Windows;
using System.Windows.Media;

namespace NovaPDFUtils.NovaCustomControls
{
    public class TextFormatter : FrameworkElement
    {
        public TextFormatter()
        {
            TextGeometry = Geometry.Empty;
            Fill = Brushes.Black;
            Stroke = Brushes.Black;
            StrokeThickness = 1;
        }

        public Geometry TextGeometry { get; set; }

        public bool Outline { get; set; }

        public Brush Fill { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }
    }
}
