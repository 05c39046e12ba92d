/*
 * Serves as the common base for contextual substitution subtables, keeping the format word and the
 * GSUB table that their lookup records refer to. Read peeks at the format, rewinds, and hands the
 * stream to the matching format reader. It then attaches the GSUB table to whatever reader
 * returned a subtable.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <remarks/>
    internal class ContextSubstitutionSubtable : SubstitutionSubtable
    {
        /// <remarks/>
        protected ushort generatorLength;

        /// <remarks/>
        private OtfGsubTable timerInstance;

        /// <remarks/>
        public ContextSubstitutionSubtable()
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
        internal OtfGsubTable OrderToolbar
        {
            get
            {
                return this.timerInstance;
            }
            set
            {
                this.timerInstance = value;
            }
        }

        /// <summary>
        /// Returns null when the format word cannot be read or is not 1, 2 or 3.
        /// </summary>
        internal static ContextSubstitutionSubtable Read(Stream stream, OtfGsubTable gsubTable)
        {
            long cacheSize = stream.Position;
            ContextSubstitutionSubtable bannerFrame = null;
            bool isValid = true;
            // A local flag is used because no subtable object exists yet to own one.
            ushort symbolGenerator = OtfTable.ReadUInt16(stream, ref isValid);
            if (isValid)
            {
                // The stream is rewound by two bytes so each format reader starts at the subtable
                // start and reads the format word itself.
                stream.Seek(-2, System.IO.SeekOrigin.Current);
                switch (symbolGenerator)
                {
                    case 1:
                        bannerFrame = OtfContextSubstFormat1.ReduceForm(stream);
                        break;
                    case 2:
                        bannerFrame = ContextSubstitutionFormat2.AllocateSelection(stream);
                        break;
                    case 3:
                        bannerFrame = OtfContextSubstFormat3.UpdateStub(stream);
                        break;
                }
            }
            if (bannerFrame != null)
            {
                // The format readers do not set the GSUB table. Without this assignment, the
                // subclasses' ReduceDomain would have no lookup list to resolve nested lookups
                // against.
                bannerFrame.timerInstance = gsubTable;
            }
            return bannerFrame;
        }

        /// <remarks/>
        internal override ushort[] ReduceDomain(params ushort[] variableToken)
        {
            // The base type applies no substitution and returns null. The format subclasses
            // override this.
            return null;
        }

        /// <remarks/>
        public virtual string AddAspect()
        {
            return "Context lookup";// super class
        }
    }
}
