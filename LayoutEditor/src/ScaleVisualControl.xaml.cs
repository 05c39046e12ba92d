/*
 * Manages eight handle elements that are shown and hidden together. SetVisualControlSize makes
 * each one a square of zoom times a base size. It then moves each handle outward by half that size
 * using negative margins on two of its sides.
 */
namespace LayoutEditor
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class ScaleVisualControl : UserControl
    {
        public ScaleVisualControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps each handle's layout space, so showing them again
        /// does not shift the layout.
        /// </summary>
        public void HideTransformControl()
        {
            this.bl.Visibility = Visibility.Hidden;
            this.tr.Visibility = Visibility.Hidden;
            this.tc.Visibility = Visibility.Hidden;
            this.br.Visibility = Visibility.Hidden;
            this.tl.Visibility = Visibility.Hidden;
            this.cr.Visibility = Visibility.Hidden;
            this.cl.Visibility = Visibility.Hidden;
            this.bc.Visibility = Visibility.Hidden;
        }

        public void SetVisualControlSize(double zoom, double scaleVisualControlSize)
        {
            // One Thickness is reused for all handles; each block sets all four sides before
            // assigning it. Thickness is a struct, so every Margin gets its own copy.
            Thickness thickness = default(Thickness);
            this.br.Width = zoom * scaleVisualControlSize;
            this.br.Height = zoom * scaleVisualControlSize;
            thickness.Left = 0.0;
            thickness.Top = 0.0;
            // Half the handle width becomes a negative margin. Zoom 2 and size 8 give a 16-wide
            // handle pushed out by 8 on its right and bottom.
            thickness.Right = -this.br.Width / 2.0;
            thickness.Bottom = -this.br.Width / 2.0;
            this.br.Margin = thickness;
            this.bc.Width = zoom * scaleVisualControlSize;
            this.bc.Height = zoom * scaleVisualControlSize;
            thickness.Left = 0.0;
            thickness.Top = 0.0;
            // Every offset is taken from br.Width. Since each handle's height equals its width,
            // all handles share the same half-size offset.
            thickness.Right = -this.br.Width / 2.0;
            thickness.Bottom = -this.br.Width / 2.0;
            this.bc.Margin = thickness;
            this.bl.Width = zoom * scaleVisualControlSize;
            this.bl.Height = zoom * scaleVisualControlSize;
            // This handle is pushed out on its left and bottom sides instead.
            thickness.Left = -this.br.Width / 2.0;
            thickness.Top = 0.0;
            thickness.Right = 0.0;
            thickness.Bottom = -this.br.Width / 2.0;
            this.bl.Margin = thickness;
            this.tr.Width = zoom * scaleVisualControlSize;
            this.tr.Height = zoom * scaleVisualControlSize;
            thickness.Left = 0.0;
            // From here on, the top side takes the offset, paired with either the right or the
            // left side.
            thickness.Top = -this.br.Width / 2.0;
            thickness.Right = -this.br.Width / 2.0;
            thickness.Bottom = 0.0;
            this.tr.Margin = thickness;
            this.tc.Width = zoom * scaleVisualControlSize;
            this.tc.Height = zoom * scaleVisualControlSize;
            thickness.Left = 0.0;
            thickness.Top = -this.br.Width / 2.0;
            thickness.Right = -this.br.Width / 2.0;
            thickness.Bottom = 0.0;
            this.tc.Margin = thickness;
            this.tl.Width = zoom * scaleVisualControlSize;
            this.tl.Height = zoom * scaleVisualControlSize;
            thickness.Left = -this.br.Width / 2.0;
            thickness.Top = -this.br.Width / 2.0;
            thickness.Right = 0.0;
            thickness.Bottom = 0.0;
            this.tl.Margin = thickness;
            this.cr.Width = zoom * scaleVisualControlSize;
            this.cr.Height = zoom * scaleVisualControlSize;
            thickness.Left = 0.0;
            thickness.Top = -this.br.Width / 2.0;
            thickness.Right = -this.br.Width / 2.0;
            thickness.Bottom = 0.0;
            this.cr.Margin = thickness;
            this.cl.Width = zoom * scaleVisualControlSize;
            this.cl.Height = zoom * scaleVisualControlSize;
            thickness.Left = -this.br.Width / 2.0;
            thickness.Top = -this.br.Width / 2.0;
            thickness.Right = 0.0;
            thickness.Bottom = 0.0;
            this.cl.Margin = thickness;
        }

        public void ShowTransformControl()
        {
            // Shows all eight handles again, reversing HideTransformControl.
            this.bl.Visibility = Visibility.Visible;
            this.tr.Visibility = Visibility.Visible;
            this.tc.Visibility = Visibility.Visible;
            this.br.Visibility = Visibility.Visible;
            this.tl.Visibility = Visibility.Visible;
            this.cr.Visibility = Visibility.Visible;
            this.cl.Visibility = Visibility.Visible;
            this.bc.Visibility = Visibility.Visible;
        }
    }
}
