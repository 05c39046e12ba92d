using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Each glyph in the input sequence is matched against its own coverage table.
    /// </summary> 
    internal class PageStack : DeploymentDictionary
    {
        /// <summary>
        /// Array of lookup records
        /// </summary>
        private ushort[] lastCancel;

        /// <summary>
        /// Array of Coverage tables
        /// </summary>
        private BookmarkSerializer[] syncObjectEnabled;

        /// <remarks/>
        internal PageStack()
        {
        }

        /// <remarks/>
        internal static PageStack UpdateStub(Stream variableToken)
        {
            long offset = variableToken.Position;
            PageStack retval = new PageStack();
            retval.generatorLength = OtfTable.ReadUInt16(variableToken, ref retval.isValid);
            ushort backdrop = OtfTable.ReadUInt16(variableToken, ref retval.isValid);
            ushort dataView = OtfTable.ReadUInt16(variableToken, ref retval.isValid);
            ushort[] lastRequest = new ushort[backdrop];
            OtfTable.ReadUInt16Values(variableToken, lastRequest, ref retval.isValid);
            retval.syncObjectEnabled = new BookmarkSerializer[backdrop];
            retval.lastCancel = new ushort[dataView * 2];
            OtfTable.ReadUInt16Values(variableToken, retval.lastCancel, ref retval.isValid);
            for (int i = 0; i < lastRequest.Length; ++i)
            {
                if (lastRequest[i] > 0)
                {
                    variableToken.Seek(offset + lastRequest[i], SeekOrigin.Begin);
                    retval.syncObjectEnabled[i] = BookmarkSerializer.CheckTreeNode(variableToken);
                }
            }
            return retval;
        }

        /// <remarks/>
        internal override ushort[] ReduceDomain(params ushort[] variableToken)
        {
            System.Collections.Generic.List<ushort> ruleCondition = new System.Collections.Generic.List<ushort>(variableToken.Length);
            for (int delegateParameter = 0; delegateParameter < variableToken.Length; ++delegateParameter)
            {
                bool eventBinder = false;
                int firewallConfig = 0;
                for (int i = delegateParameter; (i < variableToken.Length) && (firewallConfig < this.syncObjectEnabled.Length); ++i, ++firewallConfig)
                {
                    if (this.syncObjectEnabled[firewallConfig].ResolveDirectory(variableToken[i]) == -1)
                    {
                        break;
                    }
                }
                if (firewallConfig == this.syncObjectEnabled.Length)
                {
                    ushort[] matchedGlyphs = new ushort[firewallConfig];
                    System.Array.Copy(variableToken, delegateParameter, matchedGlyphs, 0, firewallConfig);
                    firewallConfig = 0;
                    for (; firewallConfig < this.lastCancel.Length; firewallConfig += 2)
                    {
                        ushort buttonMenu = this.lastCancel[firewallConfig];
                        ushort requestTimeout = this.lastCancel[firewallConfig + 1];
                        if (buttonMenu >= matchedGlyphs.Length)
                        {
                            continue;
                        }
                        ushort eventTimestamp = matchedGlyphs[buttonMenu];
                        BookmarkProvider lookupTable = System.Linq.Enumerable.ElementAtOrDefault(OrderToolbar.CopyDatabase.ViewDeployment, requestTimeout) as BookmarkProvider;
                        if (lookupTable != null)
                        {
                            eventTimestamp = (ushort)lookupTable.CheckNode((int)eventTimestamp);
                        }
                        matchedGlyphs[buttonMenu] = eventTimestamp;
                    }
                    ruleCondition.AddRange(matchedGlyphs);
                    eventBinder = true;
                    delegateParameter += this.syncObjectEnabled.Length - 1;
                }
                if (!eventBinder)
                {
                    ruleCondition.Add(variableToken[delegateParameter]);
                }
            }
            return ruleCondition.ToArray();
        }

        /// <remarks/>
        public override string AddAspect()
        {
            return "Context lookup - format 3";
        }
    }
}
