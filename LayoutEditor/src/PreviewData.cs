/*
 * Groups the grid, layout component and border rectangle used for a preview, each created in the
 * constructor so none starts out null.
 */
using System.Windows.Shapes;
using NovaPDFComponent.LayoutComponentNamespace;
using WAFramework;

namespace LayoutEditor
{
    public class PreviewData
    {
        public PreviewData()
        {
            PreviewGrid = new GridContainer();
            PreviewComponent = new LayoutComponent();
            PreviewBorder = new Rectangle();
        }

        public GridContainer PreviewGrid { get; set; }

        public LayoutComponent PreviewComponent { get; set; }

        public Rectangle PreviewBorder { get; set; }
    }
}
