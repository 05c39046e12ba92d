namespace Mivoza.Pdf.NetStandard
{
    using System;

    internal class TextFileScope
    {
        internal TextFileScope() { }

        internal ActivityAttribute Attribute { get; set; }

        internal Control Control { get; set; }

        internal uint Code { get; set; }

        internal double Value { get; set; }

        internal int Index {get; set;}
    }
}
