// Stand-in for NovaPDFUtils.NovaUtil (novaPDF SDK utilities): ComboData, the item of the SDK's combo boxes
// (an index and the text shown), and LocationType, where a file or service lives.
namespace NovaPDFUtils.NovaUtil
{
    public enum LocationType
    {
        Local,
        User,
        Network
    }

    public class ComboData
    {
        public ComboData()
        {
        }

        public ComboData(int index, string text)
        {
            Index = index;
            Text = text;
        }

        public int Index { get; set; }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
