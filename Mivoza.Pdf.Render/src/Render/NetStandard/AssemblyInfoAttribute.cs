/*
 * Attribute taking one string argument, which the constructor ignores and never stores.
 */
using System;

namespace Mivoza.Pdf.Render.NetStandard
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        { }
    }
}
