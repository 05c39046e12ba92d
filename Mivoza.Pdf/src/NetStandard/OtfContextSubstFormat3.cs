/*
 * Reads a coverage-based contextual substitution subtable and applies it to a glyph array.
 * UpdateStub reads the glyph count and record count, the coverage offsets and the lookup records,
 * then seeks to each coverage table relative to the subtable start. ReduceDomain looks for a run
 * where each glyph is in the coverage table for its position. It applies the lookup records to
 * that run using lookups from the GSUB table attached by the base class, and copies other glyphs
 * through unchanged.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Each glyph in the input sequence is matched against its own coverage table.
    /// </summary> 
    internal class OtfContextSubstFormat3 : ContextSubstitutionSubtable
    {
        /// <summary>
        /// Array of lookup records
        /// </summary>
        private ushort[] lastCancel;

        /// <summary>
        /// Array of Coverage tables
        /// </summary>
        private CoverageTable[] syncObjectEnabled;

        /// <remarks/>
        internal OtfContextSubstFormat3()
        {
        }

        /// <remarks/>
        internal static OtfContextSubstFormat3 UpdateStub(Stream stream)
        {
            // Coverage offsets are relative to this start position.
            long offset = stream.Position;
            OtfContextSubstFormat3 retval = new OtfContextSubstFormat3();
            retval.generatorLength = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort backdrop = OtfTable.ReadUInt16(stream, ref retval.isValid);
            // Both counts are read before either array, so the offsets and the lookup records
            // follow in that order.
            ushort dataView = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort[] lastRequest = new ushort[backdrop];
            OtfTable.ReadUInt16Values(stream, lastRequest, ref retval.isValid);
            retval.syncObjectEnabled = new CoverageTable[backdrop];
            // Lookup records are flat pairs, so n records occupy 2n values.
            retval.lastCancel = new ushort[dataView * 2];
            OtfTable.ReadUInt16Values(stream, retval.lastCancel, ref retval.isValid);
            // The coverage tables are read only after the records, because each seek leaves the
            // header behind. A zero offset leaves a null slot.
            for (int i = 0; i < lastRequest.Length; ++i)
            {
                if (lastRequest[i] > 0)
                {
                    stream.Seek(offset + lastRequest[i], SeekOrigin.Begin);
                    retval.syncObjectEnabled[i] = CoverageTable.Read(stream);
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
                // Starting at each position, glyph i of the run must be in coverage i. The loop
                // stops early on the first miss or at the end of the input.
                for (int i = delegateParameter; (i < variableToken.Length) && (firewallConfig < this.syncObjectEnabled.Length); ++i, ++firewallConfig)
                {
                    if (this.syncObjectEnabled[firewallConfig].GetCoverageIndex(variableToken[i]) == -1)
                    {
                        break;
                    }
                }
                // A match needs one glyph for every coverage table. A run cut short by the end of
                // the input does not qualify.
                if (firewallConfig == this.syncObjectEnabled.Length)
                {
                    ushort[] matchedGlyphs = new ushort[firewallConfig];
                    // The run holds exactly one glyph per coverage, so valid sequence indices are
                    // 0 to length minus one.
                    System.Array.Copy(variableToken, delegateParameter, matchedGlyphs, 0, firewallConfig);
                    firewallConfig = 0;
                    for (; firewallConfig < this.lastCancel.Length; firewallConfig += 2)
                    {
                        ushort buttonMenu = this.lastCancel[firewallConfig];
                        ushort requestTimeout = this.lastCancel[firewallConfig + 1];
                        // Indices past the run are skipped.
                        if (buttonMenu >= matchedGlyphs.Length)
                        {
                            continue;
                        }
                        ushort eventTimestamp = matchedGlyphs[buttonMenu];
                        // An unknown or non-substitution lookup index gives null, and the glyph
                        // keeps its value.
                        SubstitutionLookup lookupTable = System.Linq.Enumerable.ElementAtOrDefault(OrderToolbar.LookupList.ViewDeployment, requestTimeout) as SubstitutionLookup;
                        if (lookupTable != null)
                        {
                            eventTimestamp = (ushort)lookupTable.CheckNode((int)eventTimestamp);
                        }
                        matchedGlyphs[buttonMenu] = eventTimestamp;
                    }
                    ruleCondition.AddRange(matchedGlyphs);
                    eventBinder = true;
                    // The matched run is consumed. With 3 coverages at position 1, the loop
                    // increment resumes scanning at position 4.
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
