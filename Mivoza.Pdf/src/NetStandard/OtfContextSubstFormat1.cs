/*
 * Reads a glyph-based contextual substitution subtable and applies it to a glyph array. ReduceForm
 * reads the coverage offset and the rule-set offsets, then seeks to the coverage table and to each
 * rule set and its rules, all measured from the subtable start. In ReduceDomain, a covered glyph's
 * coverage index picks a rule set, and the first rule whose glyph IDs equal the following glyphs
 * has its lookup records applied. Those records name lookups in the GSUB table that
 * ContextSubstitutionSubtable.Read attaches.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class OtfContextSubstFormat1 : ContextSubstitutionSubtable
    {
        /// <remarks/>
        private CoverageTable containerHeader;

        /// <remarks/>
        private SequenceRule[][] timerCount;

        /// <remarks/>
        internal OtfContextSubstFormat1()
        {
        }

        /// <remarks/>
        internal static OtfContextSubstFormat1 ReduceForm(Stream stream)
        {
            // Both the coverage offset and the rule-set offsets are measured from this position.
            long offset = stream.Position;
            OtfContextSubstFormat1 retval = new OtfContextSubstFormat1();
            // The format word is read again because the dispatcher rewinds after peeking at it.
            retval.generatorLength = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort statHandler = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort cacheKey = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort[] pathLength = new ushort[cacheKey];
            OtfTable.ReadUInt16Values(stream, pathLength, ref retval.isValid);
            if (statHandler > 0)
            {
                stream.Seek(offset + statHandler, SeekOrigin.Begin);
                retval.containerHeader = CoverageTable.Read(stream);
            }
            // There is one rule-set slot per coverage index. Slots with a zero offset stay null
            // and are skipped during matching.
            retval.timerCount = new SequenceRule[cacheKey][];
            for (int i = 0; i < cacheKey; ++i)
            {
                if (pathLength[i] != 0)
                {
                    stream.Seek(offset + pathLength[i], SeekOrigin.Begin);
                    ushort securityContext = OtfTable.ReadUInt16(stream, ref retval.isValid);
                    ushort[] directoryPath = new ushort[securityContext];
                    OtfTable.ReadUInt16Values(stream, directoryPath, ref retval.isValid);
                    retval.timerCount[i] = new SequenceRule[securityContext];
                    for (int j = 0; j < securityContext; ++j)
                    {
                        // Each rule offset is relative to its rule set, so the set's offset is
                        // added to the subtable start.
                        stream.Seek(offset + pathLength[i] + directoryPath[j], SeekOrigin.Begin);
                        retval.timerCount[i][j] = SequenceRule.Read(stream);
                    }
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
                int firewallConfig = this.containerHeader.GetCoverageIndex(variableToken[delegateParameter]);
                // In this format the coverage index itself selects the rule set. It is
                // bounds-checked and null-checked before use.
                if ((firewallConfig != -1) && (firewallConfig < this.timerCount.Length) && (this.timerCount[firewallConfig] != null))
                {
                    foreach (SequenceRule PropertiesManagerRegistration in this.timerCount[firewallConfig])
                    {
                        int cacheAccess = 0;
                        // Rule values are compared as raw glyph IDs against the glyphs that follow
                        // the covered one.
                        for (int i = delegateParameter + 1; (i < variableToken.Length) && (cacheAccess < PropertiesManagerRegistration.ProcessEmulator.Length); ++i, ++cacheAccess)
                        {
                            if (variableToken[i] != PropertiesManagerRegistration.ProcessEmulator[cacheAccess])
                            {
                                break;
                            }
                        }
                        // The rule matches only when every value was compared; running out of
                        // glyphs first fails it.
                        if (cacheAccess == PropertiesManagerRegistration.ProcessEmulator.Length)
                        {
                            ushort[] matchedGlyphs = new ushort[PropertiesManagerRegistration.ProcessEmulator.Length + 1];
                            // The run copies the covered glyph and its matched followers. A rule
                            // of 1 value at position 0 copies positions 0 and 1.
                            System.Array.Copy(variableToken, delegateParameter, matchedGlyphs, 0, matchedGlyphs.Length);
                            ushort[] keypadInput = PropertiesManagerRegistration.UnregisterTreeNode;
                            cacheAccess = 0;
                            for (; cacheAccess < keypadInput.Length; cacheAccess += 2)
                            {
                                ushort buttonMenu = keypadInput[cacheAccess];
                                ushort requestTimeout = keypadInput[cacheAccess + 1];
                                // Index values equal to the rule length are still valid, because
                                // the run is one longer than the rule. Larger ones are skipped.
                                if (buttonMenu > PropertiesManagerRegistration.ProcessEmulator.Length)
                                {
                                    continue;
                                }
                                ushort imageFile = matchedGlyphs[buttonMenu];
                                // A missing or non-substitution lookup yields null, so that record
                                // leaves its glyph unchanged.
                                SubstitutionLookup lookupTable = System.Linq.Enumerable.ElementAtOrDefault(OrderToolbar.LookupList.ViewDeployment, requestTimeout) as SubstitutionLookup;
                                if (lookupTable != null)
                                {
                                    imageFile = (ushort)lookupTable.CheckNode((int)imageFile);
                                }
                                matchedGlyphs[buttonMenu] = imageFile;
                            }
                            ruleCondition.AddRange(matchedGlyphs);
                            eventBinder = true;
                            // Advancing by the rule length, plus the loop increment, moves
                            // scanning past the whole matched run.
                            delegateParameter += PropertiesManagerRegistration.ProcessEmulator.Length;
                            // Later rules in the set are not tried once one has matched.
                            break;
                        }
                    }
                }
                // Any glyph that starts no match is copied through unchanged.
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
            return "Context lookup - format 1";
        }
    }
}
