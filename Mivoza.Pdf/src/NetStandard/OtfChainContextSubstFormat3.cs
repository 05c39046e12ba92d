/*
 * Reads a chaining context subtable built from three lists of per-position coverage tables plus
 * lookup records, and applies it to a glyph array. UpdateStub reads all counts, offsets and
 * records first, then seeks to each coverage table relative to the subtable start. ReduceDomain
 * tries every position as a match start. It checks the input coverages forward from that position,
 * the first coverage list backward from the glyph before it, and the third list forward from just
 * after the input run. Only when all three checks pass does it apply the lookup records to the
 * matched input glyphs, using lookups from the GSUB table attached by the base class.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class OtfChainContextSubstFormat3 : OtfChainContextSubstTable
    {
        /// <remarks/>
        private CoverageTable[] lastKeywords;

        /// <remarks/>
        private CoverageTable[] parentLine;

        /// <remarks/>
        private CoverageTable[] lastHandler;

        /// <remarks/>
        private ushort[] lastCancel;

        /// <remarks/>
        internal OtfChainContextSubstFormat3()
        {
        }

        /// <remarks/>
        internal static OtfChainContextSubstFormat3 UpdateStub(Stream stream)
        {
            // Coverage offsets are relative to this position, so it is captured before the reads
            // advance the stream.
            long offset = stream.Position;
            OtfChainContextSubstFormat3 retval = new OtfChainContextSubstFormat3();
            retval.generatorLength = OtfTable.ReadUInt16(stream, ref retval.isValid);
            // The first counted list of coverage offsets comes first in the layout. ReduceDomain
            // matches it backward from the glyph preceding the input run.
            ushort backdrop = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort[] lastRequest = new ushort[backdrop];
            OtfTable.ReadUInt16Values(stream, lastRequest, ref retval.isValid);
            retval.lastKeywords = new CoverageTable[backdrop];
            // The second list covers the input run itself, one coverage per input position.
            ushort scenarioReader = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort[] cacheKey = new ushort[scenarioReader];
            OtfTable.ReadUInt16Values(stream, cacheKey, ref retval.isValid);
            retval.parentLine = new CoverageTable[scenarioReader];
            // The third list is matched forward, starting just after the input run.
            ushort relationshipTree = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort[] procedureStack = new ushort[relationshipTree];
            OtfTable.ReadUInt16Values(stream, procedureStack, ref retval.isValid);
            retval.lastHandler = new CoverageTable[relationshipTree];
            ushort queueManager = OtfTable.ReadUInt16(stream, ref retval.isValid);
            // Lookup records are stored as flat pairs of sequence index and lookup index, so n
            // records occupy 2n values.
            retval.lastCancel = new ushort[queueManager * 2];
            OtfTable.ReadUInt16Values(stream, retval.lastCancel, ref retval.isValid);
            // All offset arrays are read before any seek, because seeking away would lose the
            // position of the remaining header fields. A zero offset leaves its coverage slot
            // null.
            for (int i = 0; i < backdrop; ++i)
            {
                if (lastRequest[i] > 0)
                {
                    stream.Seek(offset + lastRequest[i], SeekOrigin.Begin);
                    retval.lastKeywords[i] = CoverageTable.Read(stream);
                }
            }
            for (int i = 0; i < scenarioReader; ++i)
            {
                if (cacheKey[i] > 0)
                {
                    stream.Seek(offset + cacheKey[i], SeekOrigin.Begin);
                    retval.parentLine[i] = CoverageTable.Read(stream);
                }
            }
            for (int i = 0; i < relationshipTree; ++i)
            {
                if (procedureStack[i] > 0)
                {
                    stream.Seek(offset + procedureStack[i], SeekOrigin.Begin);
                    retval.lastHandler[i] = CoverageTable.Read(stream);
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
                bool fallbackTemplate = false;
                int firewallConfig = 0;
                int cacheAccess = delegateParameter;
                // The input run matches only if every input coverage contains the glyph at its
                // position. Reaching the end of the glyphs first leaves firewallConfig short of
                // the full count.
                for (; (cacheAccess < variableToken.Length) && (firewallConfig < this.parentLine.Length); ++cacheAccess, ++firewallConfig)
                {
                    if (this.parentLine[firewallConfig].GetCoverageIndex(variableToken[cacheAccess]) == -1)
                    {
                        break;
                    }
                }
                if (firewallConfig == this.parentLine.Length)
                {
                    firewallConfig = 0;
                    // Backward matching starts at the glyph just before the input run and moves
                    // toward the start, one coverage per step. If there are fewer preceding glyphs
                    // than coverages, the check fails.
                    cacheAccess = delegateParameter - 1;
                    for (; (cacheAccess >= 0) && (firewallConfig < this.lastKeywords.Length); --cacheAccess, ++firewallConfig)
                    {
                        if (this.lastKeywords[firewallConfig].GetCoverageIndex(variableToken[cacheAccess]) == -1)
                        {
                            break;
                        }
                    }
                    if (firewallConfig == this.lastKeywords.Length)
                    {
                        firewallConfig = 0;
                        // Forward matching starts right after the input run. With 2 input
                        // coverages at position 3, it starts at position 5.
                        cacheAccess = delegateParameter + this.parentLine.Length;
                        for (; (cacheAccess < variableToken.Length) && (firewallConfig < this.lastHandler.Length); ++cacheAccess, ++firewallConfig)
                        {
                            if (this.lastHandler[firewallConfig].GetCoverageIndex(variableToken[cacheAccess]) == -1)
                            {
                                break;
                            }
                        }
                        if (firewallConfig == this.lastHandler.Length)
                        {
                            firewallConfig = 0;
                            // Unlike the class-based and glyph-based formats, here the run holds
                            // exactly one glyph per input coverage, so valid sequence indices run
                            // from 0 to length minus one.
                            ushort[] matchedInput = new ushort[this.parentLine.Length];
                            System.Array.Copy(variableToken, delegateParameter, matchedInput, 0, matchedInput.Length);
                            for (; firewallConfig < this.lastCancel.Length; firewallConfig += 2)
                            {
                                ushort buttonMenu = this.lastCancel[firewallConfig];
                                ushort requestTimeout = this.lastCancel[firewallConfig + 1];
                                // Indices at or past the run length are skipped.
                                if (buttonMenu >= matchedInput.Length)
                                {
                                    continue;
                                }
                                ushort eventTimestamp = matchedInput[buttonMenu];
                                // A lookup index past the end of the list, or a lookup that is not
                                // a substitution lookup, gives null and leaves the glyph as it is.
                                SubstitutionLookup lookupTable = System.Linq.Enumerable.ElementAtOrDefault(OrderToolbar.LookupList.ViewDeployment, requestTimeout) as SubstitutionLookup;
                                if (lookupTable != null)
                                {
                                    eventTimestamp = (ushort)lookupTable.CheckNode((int)eventTimestamp);
                                }
                                matchedInput[buttonMenu] = eventTimestamp;
                            }
                            ruleCondition.AddRange(matchedInput);
                            fallbackTemplate = true;
                            // Only the input run is consumed; context glyphs are never replaced.
                            // With 3 input coverages at position 2, the loop's increment resumes
                            // at position 5.
                            delegateParameter += this.parentLine.Length - 1;
                        }
                    }
                }
                // Positions where any of the three checks fail are copied through unchanged.
                if (!fallbackTemplate)
                {
                    ruleCondition.Add(variableToken[delegateParameter]);
                }
            }
            return ruleCondition.ToArray();
        }

        /// <remarks/>
        public override string AddAspect()
        {
            // Overrides the description to name this format.
            return "Chaining context lookup - format 3";
        }
    }
}
