using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class DomainLoader : AspectSerializer
    {
        /// <remarks/>
        public DomainLoader()
        {
        }

        /// <remarks/>
        internal static AspectSerializer CheckTreeNode(Stream variableToken, ReferenceCollection rootSession, out ushort userDataLength)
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
                    return FunctionStream.CheckTreeNode(variableToken);
                case 2:
                    return VectorType.CheckTreeNode(variableToken);
                case 3:
                    return CommandSerializer.CheckTreeNode(variableToken);
                case 4:
                    return PcitureService.CheckTreeNode(variableToken);
                case 5:
                    return DeploymentDictionary.CheckTreeNode(variableToken, rootSession);
                case 6:
                    return PcitureToken.CheckTreeNode(variableToken, rootSession);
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
