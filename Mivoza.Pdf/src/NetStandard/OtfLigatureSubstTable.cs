/*
 * Reads a ligature substitution subtable and replaces component runs with ligature glyphs. Read
 * records the subtable start and reads the coverage offset and the offsets of the ligature sets,
 * one set per coverage index. It then seeks to each set and to each ligature inside it.
 * ReduceDomain scans the glyphs: a covered glyph selects its ligature set, and the first ligature
 * whose remaining components equal the following glyphs replaces the whole run with its single
 * ligature glyph.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A type of LookupType 4 subtable ("ligature substitution") that maps a sequence of
    /// component glyphs to a single ligature glyph, providing a glyph-to-glyph mapping required
    /// by advanced typographic connections in writing systems such as Latin, Arabic, Hebrew,
    /// Devanagari, Gurmukhi, etc.
    /// </summary>
    internal class OtfLigatureSubstTable : SubstitutionSubtable
    {
        /// <remarks/>
        private ushort generatorLength;
        /// <remarks/>
        private ushort logHeader;// Offset in bytes from the beginning of the substitution subtable to the coverage table for the first glyph of the sequence.
        /// <remarks/>
        private CoverageTable containerHeader;// Coverage table for the first glyph in the sequence.
        /// <remarks/>
        private OtfLigature[][] lastOutput;// For first glyph in the sequence, the array of ligatures

        /// <remarks/>
        public OtfLigatureSubstTable()
        {
        }

        /// <remarks/>
        internal ushort AllocateFile
        {
            get
            {
                return this.generatorLength;
            }
            set
            {
                this.generatorLength = value;
            }
        }

        /// <remarks/>
        internal ushort AttachStore
        {
            get
            {
                return this.logHeader;
            }
            set
            {
                this.logHeader = value;
            }
        }

        /// <remarks/>
        internal CoverageTable PrintControl
        {
            get
            {
                return this.containerHeader;
            }
            set
            {
                this.containerHeader = value;
            }
        }

        /// <remarks/>
        internal OtfLigature[][] ShowSymbol
        {
            get
            {
                return this.lastOutput;
            }
            set
            {
                this.lastOutput = value;
            }
        }

        /// <remarks/>
        internal static OtfLigatureSubstTable Read(Stream stream)
        {
            // The coverage offset and the ligature-set offsets are measured from this position.
            long offset = stream.Position;
            OtfLigatureSubstTable retval = new OtfLigatureSubstTable();
            retval.generatorLength = OtfTable.ReadUInt16(stream, ref retval.isValid);
            // The coverage offset is kept in a field as well as being used for the seek below.
            retval.logHeader = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort cacheKey = OtfTable.ReadUInt16(stream, ref retval.isValid);
            ushort[] pathLength = new ushort[cacheKey];
            OtfTable.ReadUInt16Values(stream, pathLength, ref retval.isValid);
            // With a zero offset the coverage stays null, and ReduceDomain then returns its input
            // untouched.
            if (retval.logHeader > 0)
            {
                stream.Seek(offset + retval.logHeader, SeekOrigin.Begin);
                retval.containerHeader = CoverageTable.Read(stream);
            }
            // There is one ligature set per coverage index, in coverage order.
            retval.lastOutput = new OtfLigature[cacheKey][];
            for (int i = 0; i < cacheKey; ++i)
            {
                // Every set is read, even one whose offset is zero.
                stream.Seek(offset + pathLength[i], SeekOrigin.Begin);
                ushort securityContext = OtfTable.ReadUInt16(stream, ref retval.isValid);
                // Within a set, each ligature offset is relative to the set's start, so both
                // offsets are added to the subtable start when seeking.
                ushort[] directoryPath = new ushort[securityContext];
                OtfTable.ReadUInt16Values(stream, directoryPath, ref retval.isValid);
                retval.lastOutput[i] = new OtfLigature[securityContext];
                for (int j = 0; j < securityContext; ++j)
                {
                    stream.Seek(offset + pathLength[i] + directoryPath[j], SeekOrigin.Begin);
                    retval.lastOutput[i][j] = OtfLigature.Read(stream);
                }
            }
            return retval;
        }

        /// <remarks/>
        internal override ushort[] ReduceDomain(params ushort[] variableToken)
        {
            // Output is built separately because a matched ligature shortens the array.
            System.Collections.Generic.List<ushort> processParam = new System.Collections.Generic.List<ushort>();
            // Without a coverage table nothing is substituted, and the same array instance is
            // returned.
            if (this.containerHeader != null)
            {
                for (int delegateParameter = 0; delegateParameter < variableToken.Length; ++delegateParameter)
                {
                    int statHandler = this.containerHeader.GetCoverageIndex(variableToken[delegateParameter]);
                    // The coverage index selects the ligature set for this glyph. Uncovered glyphs
                    // go to the else branch and are copied unchanged.
                    if (statHandler >= 0 && statHandler < this.lastOutput.Length)
                    {
                        OtfLigature[] transformParams = this.lastOutput[statHandler];
                        bool eventBinder = false;
                        // Ligatures are tried in stored order, so an earlier ligature wins when
                        // several would match.
                        for (int queueProvider = 0; queueProvider < transformParams.Length; ++queueProvider)
                        {
                            int cacheAccess = 0;
                            int i = delegateParameter + 1;
                            // The stored components start with the second glyph of the ligature,
                            // so comparison begins one past the covered glyph. A ligature with no
                            // stored components matches immediately.
                            while (i < variableToken.Length && cacheAccess < transformParams[queueProvider].ProcessMethod.Length)
                            {
                                if (variableToken[i] != transformParams[queueProvider].ProcessMethod[cacheAccess])
                                {
                                    break;
                                }
                                ++i;
                                ++cacheAccess;
                            }
                            // A match needs every component compared before the input ran out.
                            if (cacheAccess == transformParams[queueProvider].ProcessMethod.Length)
                            {
                                eventBinder = true;
                                processParam.Add(transformParams[queueProvider].EnableLine);
                                // The consumed components are skipped. For input 5, 7, 9 with a
                                // ligature of glyph 100 whose components are [7], the output is
                                // 100, 9, and scanning resumes at the 9.
                                delegateParameter += cacheAccess;
                                break;
                            }
                        }
                        // A covered glyph that starts no ligature is kept as it is.
                        if (!eventBinder)
                        {
                            processParam.Add(variableToken[delegateParameter]);
                        }
                    }
                    else
                    {
                        processParam.Add(variableToken[delegateParameter]);
                    }
                }
                // The reduced array replaces the input only when coverage was present.
                variableToken = processParam.ToArray();
            }
            return variableToken;
        }

        /// <remarks/>
        public virtual string AddAspect()
        {
            return "Ligature lookup";// super class
        }
    }
}
