using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// AFM Strem class
    /// </summary>
    internal class AfmFontInfo
    {
        private const int FlagFixedPitch = 1;

        private const int FlagSymbol = 4;

        private const int FlagAdobeStandard = 32;

        private const int FlagItalic = 64;

        private const int ForceBold = 262144;

        private const int SmallCaps = 131072;

        internal AfmFontInfo()
        {
            this.fontName = "";

            this.fullName = "";
            this.familyName = "";
            this.weight = "";
            this.italicAngle = 0;
            this.isFixedPitch = false;
            this.characterSet = "";
            this.fontBBox = new double[] { -50, -200, 1000, 900 };
            this.underlinePosition = -100;
            this.underlineThickness = 50;
            this.encodingScheme = "FontSpecific";
            this.capHeight = 700;
            this.xHeight = 480;
            this.ascender = 800;
            this.descender = -200;
            this.stdHW = 0;
            this.stdVW = 80;
            this.widths = new Dictionary<int, double>();
        }

        /// <summary>
        /// Gets and sets the font name.
        /// </summary>
        internal string ViewAssistant
        {
            get { return this.fontName; }
            set { this.fontName = value; }
        }

        /// <summary>
        /// Gets and sets the full name.
        /// </summary>
        internal string BuildControl
        {
            get { return this.fullName; }
            set { this.fullName = value; }
        }

        /// <summary>
        /// Gets and sets the family name.
        /// </summary>
        internal string RebuildTreeNode
        {
            get { return this.familyName; }
            set { this.familyName = value; }
        }

        /// <summary>
        /// Gets and sets the weight.
        /// </summary>
        internal string SearchView
        {
            get { return this.weight; }
            set { this.weight = value; }
        }

        /// <summary>
        /// Gets and sets italic angle.
        /// </summary>
        internal double ClearGroup
        {
            get { return this.italicAngle; }
            set { this.italicAngle = value; }
        }

        /// <summary>
        /// Gets and sets the fixed pitch flag value.
        /// </summary>
        internal bool SearchSymbol
        {
            get { return this.isFixedPitch; }
            set { this.isFixedPitch = value; }
        }

        /// <summary>
        /// Gets and sets the character set.
        /// </summary>
        internal string FormatBookmark
        {
            get { return this.characterSet; }
            set { this.characterSet = value; }
        }

        /// <summary>
        /// Gets and sets font bounding box.
        /// </summary>
        internal double[] FormatEditor
        {
            get { return this.fontBBox; }
            set { this.fontBBox = value; }
        }

        /// <summary>
        /// Gets and sets the underline position.
        /// </summary>
        internal double OpenDialog
        {
            get { return this.underlinePosition; }
            set { this.underlinePosition = value; }
        }

        /// <summary>
        /// Gets and sets the underline thickness.
        /// </summary>
        internal double DisconnectNetwork
        {
            get { return this.underlineThickness; }
            set { this.underlineThickness = value; }
        }

        /// <summary>
        /// Gets and sets the font encoding scheme.
        /// </summary>
        internal string EnableFunction
        {
            get { return this.encodingScheme; }
            set { this.encodingScheme = value; }
        }

        /// <summary>
        /// Gets and sets the cap height.
        /// </summary>
        internal double ClearBookmark
        {
            get { return this.capHeight; }
            set { this.capHeight = value; }
        }

        /// <summary>
        /// Gets and sets the x height.
        /// </summary>
        internal double DetachWindow
        {
            get { return this.xHeight; }
            set { this.xHeight = value; }
        }

        /// <summary>
        /// Gets and sets the ascender.
        /// </summary>
        internal double SplitPage
        {
            get { return this.ascender; }
            set { this.ascender = value; }
        }

        /// <summary>
        /// Gets and sets the descender.
        /// </summary>
        internal double SearchForm
        {
            get { return this.descender; }
            set { this.descender = value; }
        }

        /// <summary>
        /// Gets and sets the standard horizontal stem width value.
        /// </summary>
        internal double FreeDevice
        {
            get { return this.stdHW; }
            set { this.stdHW = value; }
        }

        /// <summary>
        /// Gets and sets the standard vertical stem width value.
        /// </summary>
        internal double OpenProject
        {
            get { return this.stdVW; }
            set { this.stdVW = value; }
        }

        /// <summary>
        /// Gets the character widths by character code.
        /// </summary>
        internal Dictionary<int, double> JoinPackage
        {
            get { return this.widths; }
        }

        /// <summary>
        /// Gets font flags.
        /// </summary>
        internal int SaveDialog
        {
            get
            {
                int flag = 0;
                if (this.SearchSymbol)
                    flag = flag | FlagFixedPitch;
                if (this.EnableFunction == "AdobeStandardEncoding" || this.EnableFunction == "StandardEncoding")
                    flag = flag | FlagAdobeStandard;
                else
                    flag = flag | FlagSymbol;
                if (this.ClearGroup < 0)
                    flag = flag | FlagItalic;
                if (this.ViewAssistant.IndexOf("Caps") >= 0 || this.ViewAssistant.EndsWith("SC"))
                    flag = flag | SmallCaps;
                if (this.SearchView == "Bold")
                    flag = flag | ForceBold;
                return flag;
            }
        }

        /// <summary>
        /// Gets and sets the default character width.
        /// </summary>
        internal double SortFunction
        {
            get { return this.defaultWidth; }
            set { this.defaultWidth = value; }
        }

        /// <summary>
        /// Gets and sets the maximum character width.
        /// </summary>
        internal double ProcessDrive
        {
            get { return this.maxWidth; }
            set { this.maxWidth = value; }
        }

        /// <summary>
        /// Gets and sets the minimum character code in font.
        /// </summary>
        internal int CloneDrive
        {
            get { return this.firstChar; }
            set { this.firstChar = value; }
        }

        /// <summary>
        /// Gets and sets the maximum character code in font.
        /// </summary>
        internal int RegisterPane
        {
            get { return this.lastChar; }
            set { this.lastChar = value; }
        }

        string fontName;

        string fullName;
        string familyName;
        string weight;
        double italicAngle;
        bool isFixedPitch;
        string characterSet;

        double[] fontBBox;
        double underlinePosition;
        double underlineThickness;

        string encodingScheme;

        double capHeight;
        double xHeight;

        double ascender;
        double descender;
        double stdHW;
        double stdVW;
        Dictionary<int, double> widths;

        double defaultWidth;
        double maxWidth;

        int firstChar;
        int lastChar;
    }
}
