/*
 * Rotation handle whose rtr element can be shown or hidden and is sized as a square of zoom times
 * a base size, with the control itself taking that size.
 */
using WAFramework;namespace LayoutEditor
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class RotateVisualControl : UserControl
    {
        public RotateVisualControl()
        {
            this.InitializeComponent();
        }

        public void HideTransformControl()
        {
            // Hidden rather than Collapsed, so the element keeps its layout space while invisible.
            this.rtr.Visibility = Visibility.Hidden;
        }


        public void ShowTransformControl()
        {
            this.rtr.Visibility = Visibility.Visible;
        }


        public void SetVisualControlSize(double zoom, double rotateVisualControlSize)
        {
            // For example, zoom 1.5 and size 20 give a 30 by 30 element.
            this.rtr.Width = zoom * rotateVisualControlSize;
            this.rtr.Height = zoom * rotateVisualControlSize;
            this.Width = this.rtr.Width;
            this.Height = this.rtr.Height;
        }
    }
}
