/*
 * Holds on/off switches for OpenType features and turns them, through GetTableTags, into the set
 * of font table tags those features need. The setters only store the flags. GetTableTags reads the
 * fields on each call, so any flag set before the call is reflected in its result.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class OtfFeatureOptions
    {
        /// <summary>
        /// Every flag defaults to false, so a new instance asks for no tables.
        /// </summary>
        bool hasCpal;
        bool hasKern;
        bool hasLang;
        bool hasSalt;
        bool hasDlig;
        bool hasRclt;
        bool hasRlig;
        bool hasCalt;
        bool hasLiga;
        bool hasCswh;

        public bool HasCpal
        {
            get
            {
                return hasCpal;
            }
            set
            {
                hasCpal = value;
            }
        }

        public bool HasKern
        {
            get
            {
                return hasKern;
            }
            set
            {
                hasKern = value;
            }
        }

        public bool HasLang
        {
            get
            {
                return hasLang;
            }
            set
            {
                hasLang = value;
            }
        }

        public bool HasSalt
        {
            get
            {
                return hasSalt;
            }
            set
            {
                hasSalt = value;
            }
        }

        public bool HasDlig
        {
            get
            {
                return hasDlig;
            }
            set
            {
                hasDlig = value;
            }
        }

        public bool HasRclt
        {
            get
            {
                return hasRclt;
            }
            set
            {
                hasRclt = value;
            }
        }

        public bool HasRlig
        {
            get
            {
                return hasRlig;
            }
            set
            {
                hasRlig = value;
            }
        }

        public bool HasCalt
        {
            get
            {
                return hasCalt;
            }
            set
            {
                hasCalt = value;
            }
        }

        public bool HasLiga
        {
            get
            {
                return hasLiga;
            }
            set
            {
                hasLiga = value;
            }
        }

        internal bool HasCswh
        {
            get
            {
                return hasCswh;
            }
            set
            {
                hasCswh = value;
            }
        }

        /// <summary>
        /// Collecting into a HashSet means a tag requested by several flags appears only once; with
        /// every flag false, the result is an empty array.
        /// </summary>
        internal OtfTableTag[] GetTableTags()
        {
            HashSet<OtfTableTag> tableList = new HashSet<OtfTableTag>();

            // The palette flag pulls in five tags at once: Cpal, Colr, Cblc, Cbdt and Svg.
            if (this.hasCpal)
            {
                tableList.Add(OtfTableTag.Cpal);
                tableList.Add(OtfTableTag.Colr);
                tableList.Add(OtfTableTag.Cblc);
                tableList.Add(OtfTableTag.Cbdt);
                tableList.Add(OtfTableTag.Svg);
            }

            if (this.hasKern)
            {
                tableList.Add(OtfTableTag.Kern);
            }

            // Any one of these eight flags adds Gsub, and setting HasLiga and HasCalt together
            // still gives a single Gsub entry. For example, HasKern plus HasLiga yields a
            // two-element array holding Kern and Gsub.
            if (this.hasLang || this.hasDlig || this.hasSalt || this.hasRclt || this.hasRlig || this.hasCalt || this.hasLiga || this.hasCswh)
            {
                tableList.Add(OtfTableTag.Gsub);
            }

            // The array follows the HashSet's enumeration order, so callers should not rely on the
            // position of a tag.
            var otfTags = new OtfTableTag[tableList.Count];
            tableList.CopyTo(otfTags, 0);
            return otfTags;
        }
    }
}
