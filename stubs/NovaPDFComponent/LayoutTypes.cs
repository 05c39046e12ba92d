// Stand-in for the layout data types of NovaPDFComponent.LayoutComponentNamespace (novaPDF SDK): the
// layout preset saved in a profile, the border position and page choices, and the WPF transforms that
// place an object on the page.
using System.Windows.Media;

namespace NovaPDFComponent.LayoutComponentNamespace
{
    public enum BorderPosition
    {
        InnerPosition = 0,
        Center = 1,
        OuterPosition = 2,
        Outside = 3
    }

    public enum Pages
    {
        All,
        First,
        Last,
        Odd,
        Even,
        Ranges
    }

    /// <summary>
    /// The layout of one object in a profile: form size (thousandths of a millimetre), orientation
    /// (0 portrait, 1 landscape) and stacking order.
    /// </summary>
    public class LayoutsPreset : WAFramework.Preset
    {
        public double FormWidth { get; set; }

        public double FormHeight { get; set; }

        public int Orientation { get; set; }

        public int ZIndex { get; set; }
    }

    /// <summary>
    /// The transforms of one placed object, applied in the order resize, rotate, move centre to corner,
    /// skew, move to the anchors.
    /// </summary>
    public class TransformGroupData
    {
        public TransformGroupData()
        {
            ResizeTransformView = new ScaleTransform();
            RotateTransformView = new RotateTransform();
            TranslateToCornerTransformView = new TranslateTransform();
            MoveCenterTransformView = new TranslateTransform();
            VisualInteractionSkewingView = new ScaleTransform();
            TranslateToAnchorsTransformView = new TranslateTransform();
            TransformGroup = new TransformGroup();
            TransformGroup.Children.Add(ResizeTransformView);
            TransformGroup.Children.Add(TranslateToCornerTransformView);
            TransformGroup.Children.Add(RotateTransformView);
            TransformGroup.Children.Add(VisualInteractionSkewingView);
            TransformGroup.Children.Add(MoveCenterTransformView);
            TransformGroup.Children.Add(TranslateToAnchorsTransformView);
        }

        public ScaleTransform ResizeTransformView { get; set; }

        public RotateTransform RotateTransformView { get; set; }

        public TranslateTransform TranslateToCornerTransformView { get; set; }

        public TranslateTransform MoveCenterTransformView { get; set; }

        public ScaleTransform VisualInteractionSkewingView { get; set; }

        public TranslateTransform TranslateToAnchorsTransformView { get; set; }

        public TransformGroup TransformGroup { get; set; }
    }
}

namespace NovaPDFComponent.LayoutComponentNamespace
{
    /// <summary>
    /// Checks the page-range text of the pages atom against Pattern, which the editor sets for the
    /// current page choice.
    /// </summary>
    public class PagesValidationRule : System.Windows.Controls.ValidationRule
    {
        public static string Pattern { get; set; }

        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string text = value as string ?? string.Empty;
            if (Pattern == null || System.Text.RegularExpressions.Regex.IsMatch(text, Pattern))
                return System.Windows.Controls.ValidationResult.ValidResult;
            return new System.Windows.Controls.ValidationResult(false, "Invalid pages");
        }
    }
}
