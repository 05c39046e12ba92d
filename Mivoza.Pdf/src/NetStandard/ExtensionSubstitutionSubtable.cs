using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class ExtensionSubstitutionSubtable : SubstitutionSubtable
    {
        /// <remarks/>
        public ExtensionSubstitutionSubtable()
        {
        }

        /// <remarks/>
        internal static SubstitutionSubtable CheckTreeNode(Stream variableToken, OtfGsubTable rootSession, out ushort userDataLength)
        {
            long offset = variableToken.Position;
            bool eventBinder = true;
            ushort allocateSelection = OtfTable.ReadUInt16(variableToken, ref eventBinder);
            userDataLength = OtfTable.ReadUInt16(variableToken, ref eventBinder);
            uint allocateFile = OtfTable.ReadUInt32(variableToken, ref eventBinder);
            long lastOffset = variableToken.Seek(offset + allocateFile, SeekOrigin.Begin);
            switch (userDataLength)
            {
                case 1:
                    return SingleSubstitutionSubtable.CheckTreeNode(variableToken);
                case 2:
                    return OtfMultipleSubstTable.CheckTreeNode(variableToken);
                case 3:
                    return OtfAlternateSubstTable.CheckTreeNode(variableToken);
                case 4:
                    return OtfLigatureSubstTable.CheckTreeNode(variableToken);
                case 5:
                    return ContextSubstitutionSubtable.CheckTreeNode(variableToken, rootSession);
                case 6:
                    return OtfChainContextSubstTable.CheckTreeNode(variableToken, rootSession);
                case 7:
                    return null;
                case 8:
                    return null;
                default:
                    return null;
            }
        }

        /// <remarks/>
        public virtual string AddAspect()
        {
            return "Extension substitution lookup";// super class
        }
    }
}
