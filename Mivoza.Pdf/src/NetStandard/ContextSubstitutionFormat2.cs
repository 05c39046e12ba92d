/*
 * Reads a class-based contextual substitution subtable and applies it to a glyph array.
 * AllocateSelection records where the subtable starts and reads the header and rule-set offsets.
 * It then seeks to the coverage table, the class definition and each rule set, all relative to
 * that start. ReduceDomain walks the glyphs: a covered glyph's class picks a rule set, and the
 * first rule whose classes match the following glyphs has its lookup records applied through
 * lookups found in the GSUB table held by the base class. ContextSubstitutionSubtable.Read
 * attaches that table, so it must be set before ReduceDomain runs.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class ContextSubstitutionFormat2 : ContextSubstitutionSubtable
    {
        /// <remarks/>
        private CoverageTable containerHeader;

        /// <remarks/>
        private ClassDefinitionTable logLength;

        /// <remarks/>
        private SequenceRule[][] timerCount;

        /// <remarks/>
        internal ContextSubstitutionFormat2()
        {
        }

        /// <remarks/>
        internal static ContextSubstitutionFormat2 AllocateSelection(Stream stream)
        {
            // Every offset in this subtable is measured from this position, so it is captured
            // before any read moves the stream.
            long offset = stream.Position;
            ContextSubstitutionFormat2 retval = new ContextSubstitutionFormat2();
            // The format word is re-read here because ContextSubstitutionSubtable.Read rewinds
            // after peeking at it.
            retval.generatorLength = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort statHandler = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort iconConfig = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort iconManager = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort[] pathLength = new ushort[iconManager];
            OtfTable.ReadUInt16Values(stream, pathLength, ref retval.isValid);
            // An offset of 0 leaves the coverage table null. The class definition below follows
            // the same rule.
            if (statHandler > 0)
            {
                stream.Seek(offset + statHandler, SeekOrigin.Begin);
                retval.containerHeader = CoverageTable.Read(stream);
            }
            if (iconConfig > 0)
            {
                stream.Seek(offset + iconConfig, SeekOrigin.Begin);
                retval.logLength = ClassDefinitionTable.Read(stream);
            }
            // There is one rule-set slot per class. A zero offset leaves that slot null, and
            // ReduceDomain checks for null before using it.
            retval.timerCount = new SequenceRule[iconManager][];
            for (int i = 0; i < iconManager; ++i)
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
                        // Rule offsets are relative to their rule set, so the set's offset is
                        // added to the subtable start before seeking to each rule.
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
            // Output starts with the input's capacity. Each glyph is either copied as-is or
            // replaced, together with its matched followers, by a substituted run.
            System.Collections.Generic.List<ushort> ruleCondition = new System.Collections.Generic.List<ushort>(variableToken.Length);
            for (int delegateParameter = 0; delegateParameter < variableToken.Length; ++delegateParameter)
            {
                bool eventBinder = false;
                int firewallConfig = this.containerHeader.GetCoverageIndex(variableToken[delegateParameter]);
                // The coverage index only gates whether this glyph can start a match. It is
                // bounds-checked against the rule-set array, but the class chosen next selects the
                // set.
                if ((firewallConfig != -1) && (firewallConfig < this.timerCount.Length))
                {
                    int iconConfig = this.logLength.GetClass(variableToken[delegateParameter]);
                    if ((iconConfig != -1) && (iconConfig < this.timerCount.Length) && (this.timerCount[iconConfig] != null))
                    {
                        foreach (SequenceRule PropertiesManagerRegistration in this.timerCount[iconConfig])
                        {
                            int cacheAccess = 0;
                            // Rule values are class numbers, not glyph IDs, so each following
                            // glyph is reduced to its class before comparison. The loop stops at
                            // the end of the input or at the rule's length.
                            for (int i = delegateParameter + 1; (i < variableToken.Length) && (cacheAccess < PropertiesManagerRegistration.ProcessEmulator.Length); ++i, ++cacheAccess)
                            {
                                iconConfig = this.logLength.GetClass(variableToken[i]);
                                if (iconConfig != PropertiesManagerRegistration.ProcessEmulator[cacheAccess])
                                {
                                    break;
                                }
                            }
                            // A full match needs every rule value compared. Running out of input
                            // first leaves cacheAccess short, and the next rule is tried.
                            if (cacheAccess == PropertiesManagerRegistration.ProcessEmulator.Length)
                            {
                                ushort[] matchedGlyphs = new ushort[PropertiesManagerRegistration.ProcessEmulator.Length + 1];
                                // The copy holds the starting glyph plus the rule's followers. A
                                // rule of 2 values matched at position 4 copies positions 4 to 6,
                                // all of which the match loop has shown to exist.
                                System.Array.Copy(variableToken, delegateParameter, matchedGlyphs, 0, matchedGlyphs.Length);
                                ushort[] keypadInput = PropertiesManagerRegistration.UnregisterTreeNode;
                                cacheAccess = 0;
                                for (; cacheAccess < keypadInput.Length; cacheAccess += 2)
                                {
                                    ushort buttonMenu = keypadInput[cacheAccess];
                                    ushort requestTimeout = keypadInput[cacheAccess + 1];
                                    // A sequence index may equal the rule length because
                                    // matchedGlyphs holds one more entry than the rule. Indices
                                    // beyond that are skipped.
                                    if (buttonMenu > PropertiesManagerRegistration.ProcessEmulator.Length)
                                    {
                                        continue;
                                    }
                                    ushort imageFile = matchedGlyphs[buttonMenu];
                                    // ElementAtOrDefault yields null for an index past the end of
                                    // the lookup list, and the as-cast yields null for a
                                    // non-substitution lookup. Either way the glyph stays
                                    // unchanged.
                                    SubstitutionLookup lookupTable = System.Linq.Enumerable.ElementAtOrDefault(OrderToolbar.LookupList.ViewDeployment, requestTimeout) as SubstitutionLookup;
                                    if (lookupTable != null)
                                    {
                                        imageFile = (ushort)lookupTable.CheckNode((int)imageFile);
                                    }
                                    matchedGlyphs[buttonMenu] = imageFile;
                                }
                                ruleCondition.AddRange(matchedGlyphs);
                                eventBinder = true;
                                // The loop's own increment adds one more. With 2 rule values at
                                // position 4, scanning resumes at position 7, just after the
                                // matched run.
                                delegateParameter += PropertiesManagerRegistration.ProcessEmulator.Length;
                                // Only the first matching rule in the set is applied.
                                break;
                            }
                        }
                    }
                }
                // Uncovered glyphs, unmatched classes and failed rules all pass through unchanged.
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
            // Overrides the base description to name format 2.
            return "Context lookup - format 2";
        }
    }
}
