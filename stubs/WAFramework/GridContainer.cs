// Stand-in for WAFramework.GridContainer and ObjectType (novaPDF SDK WAFramework): the grid that hosts the
// preview of one placed object, tagged with the kind of object it shows.
using System.Windows.Controls;

namespace WAFramework
{
    public enum ObjectType
    {
        None,
        Content,
        Overlay,
        Signature,
        TextWatermark,
        ImageWatermark
    }

    public class GridContainer : Grid
    {
        public ObjectType ObjectType { get; set; }
    }
}
