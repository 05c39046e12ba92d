/*
 * Models a text box form field, keeping its text in /V and its options as bits of FieldFlags. The
 * public constructor builds a new printable field with default widget entries, loads the widgets,
 * and gives the first widget Helvetica 10 in black. The internal constructor wraps a parsed
 * dictionary. Text changes go through SetFieldValue, which rewrites /V and rebuilds every widget's
 * appearance. The Multiline, Password and Comb setters clear each other when switched on, and
 * FileSelect clears several modes, so the order of assignments decides the final flags.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a PDF text box form field.
    /// </summary>
    public class PdfTextBoxField : PdfField
    {
        /// <summary>
        /// Initializes a new instance of the PdfTextBoxField class.
        /// </summary>
        /// <param name="name">The field's name.</param>
        public PdfTextBoxField(string name)
            : base(name)
        {
            HideServer(name);

            Type = PdfFieldType.TextBox;

            // Initialize Constants.
            FieldDictionary[PdfNames.FT] = PdfNames.Tx;
            FieldDictionary[PdfNames.Type] = PdfNames.Annot;
            FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
            // The 1×1 rectangle and flag 4 (print) are placeholders until the caller positions the
            // widget, and /T holds the field name.
            FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            FieldDictionary[PdfNames.F] = new PdfCosNumber((double)4);
            FieldDictionary[PdfNames.T] = new PdfCosString(name);

            // The border style is solid with width 1.
            PdfCosDictionary borderStyle = new PdfCosDictionary();
            borderStyle[PdfNames.S] = PdfNames.S;
            borderStyle[PdfNames.W] = new PdfCosNumber((double)1);
            FieldDictionary[PdfNames.BS] = borderStyle;

            // Setting Scroll to true clears the do-not-scroll bit, and ReadOnly is set to false
            // explicitly for a new field.
            Scroll = true;
            ReadOnly = false;

            RootDictionary = PdfFormFieldHelper.ExpandDottedName(FieldDictionary);

            LoadWidgets();

            // Font and color go on the first widget, so they are set only after LoadWidgets has
            // built the widget list.
            Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            Widgets[0].TextColor = new PdfRgbColor((byte)0, (byte)0, (byte)0);
        }
            
        internal PdfTextBoxField(string name, PdfCosDictionary fieldModel, bool createWidget)
            : base(name)
        {
            Type = PdfFieldType.TextBox;

            FieldDictionary = fieldModel;

            // With createWidget, the name is stored, RootDictionary is derived from the field
            // dictionary, and its /Parent is set to the model's /AcroForm entry.
            if (createWidget)
            {
                this.name = name;

                RootDictionary = PdfFormFieldHelper.ExpandDottedName(FieldDictionary);

                RootDictionary[PdfNames.Parent] = fieldModel[PdfNames.AcroForm];
            }
            
            LoadWidgets();
        }
     
        /// <summary>
        /// Gets or sets the entered text.
        /// </summary>
        public string Text
        {
            get
            {
                // Returns null when /V is absent.
                return FieldDictionary.GetKeyValueAsString("/V", null);
            }
            set
            {
                SetFieldValue(value);

            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the multiline mode is enabled.
        /// </summary>
        public bool Multiline
        {
            get
            {
                // Multiline is the flag value 4096 (1 << 12).
                return (FieldFlags & 4096) == 4096;
            }
            set
            {
                int setflag = FieldFlags;

                if (value)
                {
                    setflag |= 4096;
                }
                else
                {
                    setflag &= ~4096;
                }

                FieldFlags = setflag;

                // Turning Multiline on clears Password and Comb. Those setters receive false, so
                // they clear nothing in turn and the chain stops.
                if (Multiline)
                {
                    Password = false;
                    Comb = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the text box is scrollable.
        /// </summary>
        public bool Scroll
        {
            get
            {
                // The stored bit means "do not scroll", so Scroll is its inverse: true clears
                // 8388608 (1 << 23), and false sets it.
                return !((FieldFlags & 8388608) == 8388608);
            }
            set
            {

                int setflag = FieldFlags;

                if (value)
                {
                    setflag &= ~8388608;
                }
                else
                {
                    setflag |= 8388608;
                }

                FieldFlags = setflag;
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the spellcheck mode is enabled.
        /// </summary>
        public bool SpellCheck
        {
            get
            {
                // This uses the same inverted storage as Scroll, with bit 4194304 (1 << 22)
                // standing for "do not spell check".
                return !((FieldFlags & 4194304) == 4194304);
            }
            set
            {

                int setflag = FieldFlags;

                if (value)
                {
                    setflag &= ~4194304;
                }
                else
                {
                    setflag |= 4194304;
                }

                FieldFlags = setflag;
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the password mode is enabled.
        /// </summary>
        public bool Password
        {
            get
            {
                // Password is the flag value 8192 (1 << 13).
                return (FieldFlags & 8192) == 8192;
            }
            set
            {

                int setflag = FieldFlags;

                if (value)
                {
                    setflag |= 8192;
                }
                else
                {
                    setflag &= ~8192;
                }

                FieldFlags = setflag;

                // Turning Password on clears Multiline and Comb, which keeps the three modes
                // mutually exclusive.
                if (Password)
                {
                    Multiline = false;
                    Comb = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the comb mode is enabled.
        /// </summary>
        public bool Comb
        {
            get
            {
                return (FieldFlags & 16777216) == 16777216;
            }
            set
            {

                int setflag = FieldFlags;

                if (value)
                {
                    setflag |= 16777216;
                }
                else
                {
                    setflag &= ~16777216;
                }

                FieldFlags = setflag;

                // Turning Comb on clears Multiline and Password. The test reads value rather than
                // re-reading the flag, which gives the same result.
                if (value)
                {
                    Multiline = false;
                    Password = false;
                }
            }
        }

        // Select a file to submit from the local file system.

        /// <summary>
        /// Gets or sets a value that determines whether this field is intended for submiting files.
        /// </summary>
        public bool FileSelect
        {
            get
            {
                // FileSelect is the flag value 1048576 (1 << 20).
                return (FieldFlags & 1048576) == 1048576;
            }
            set
            {

                int setflag = FieldFlags;

                if (value)
                {
                    setflag |= 1048576;
                }
                else
                {
                    setflag &= ~1048576;
                }

                FieldFlags = setflag;

                // Enabling FileSelect turns off spell checking, Password and Multiline and forces
                // Scroll on. Comb is left as it was.
                if (FileSelect)
                {
                    SpellCheck = false;
                    Scroll = true;
                    Password = false;
                    Multiline = false;
                }
            }
        }

        // RichText - rich text values

        internal bool FormatBookmark
        {
            // The internal rich text flag is 33554432 (1 << 25), and setting it changes no other
            // mode.
            get
            {
                return (FieldFlags & 33554432) == 33554432;
            }
            set
            {
                int setflag = FieldFlags;

                if (value)
                {
                    setflag |= 33554432;
                }
                else
                {
                    setflag &= ~33554432;
                }

                FieldFlags = setflag;
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of characters that may be entered in the text box.
        /// </summary>                
        public int MaxLength
        {
            get
            {
                // A missing /MaxLen reads as 0.
                return FieldDictionary.GetKeyValueAsInt("/MaxLen", 0);
            }
            set
            {
                // The entry is written only when the value changes, so assigning 0 to a field
                // without /MaxLen adds no entry.
                if (MaxLength != value)
                {
                    FieldDictionary[PdfNames.MaxLen] = new PdfCosNumber((double)value);
                }
            }
        }

        protected override void SetFieldValue(object value)
        {
            // When value differs from Value, /V is rewritten as the value's string form, or set to
            // null for null. Every widget's appearance is then rebuilt so the displayed text
            // follows /V.
            if (value != Value)
            {
                if (value != null)
                {
                    FieldDictionary[PdfNames.V] = new PdfCosString(value.ToString());
                }
                else
                {
                    FieldDictionary[PdfNames.V] = null;
                }

                for(int i = 0;i < Widgets.Count;i++)
                {
                    Widgets[i].RebuildAppearance();
                }
            }
        }

        internal override void ImportFdfState(FdfFieldState fieldData)
        {
            // ReadOnly is cleared while Value and Text are assigned, and it is restored before the
            // base import runs.
            bool readOnly = ReadOnly;

            ReadOnly = false;

            Value = fieldData.Value;
            Text = fieldData.Value;

            ReadOnly = readOnly;

            base.ImportFdfState(fieldData);

            // long.MaxValue marks a flag set that the FDF data did not supply. A full FieldFlags
            // value replaces the five mode flags and returns early, so SetFieldFlags and
            // ClearFieldFlags are then ignored. The order matters: with both 4096 and 8192 set,
            // Multiline becomes true, then Password true clears it, and Comb is set false, which
            // leaves only Password on.
            if (fieldData.FieldFlags != long.MaxValue)
            {
                Multiline = (fieldData.FieldFlags & 4096) == 4096;
                Password = (fieldData.FieldFlags & 8192) == 8192;
                SpellCheck = !((fieldData.FieldFlags & 4194304) == 4194304);
                Scroll = !((fieldData.FieldFlags & 8388608) == 8388608);
                Comb = (fieldData.FieldFlags & 16777216) == 16777216;
                return;
            }

            // Set bits turn Multiline, Password and Comb on and turn SpellCheck and Scroll off.
            // Each compound assignment reassigns its property even when its bit is absent, so the
            // setters' mutual clearing can still run.
            if (fieldData.SetFieldFlags != long.MaxValue)
            {
                Multiline |= (fieldData.SetFieldFlags & 4096) == 4096;
                Password |= (fieldData.SetFieldFlags & 8192) == 8192;
                SpellCheck &= !((fieldData.SetFieldFlags & 4194304) == 4194304);
                Scroll &= !((fieldData.SetFieldFlags & 8388608) == 8388608);
                Comb |= (fieldData.SetFieldFlags & 16777216) == 16777216;
            }

            // ClearFieldFlags works the other way: its set bits turn Multiline, Password and Comb
            // off and turn SpellCheck and Scroll back on.
            if (fieldData.ClearFieldFlags != long.MaxValue)
            {
                Multiline &= !((fieldData.ClearFieldFlags & 4096) == 4096);
                Password &= !((fieldData.ClearFieldFlags & 8192) == 8192);
                SpellCheck |= (fieldData.ClearFieldFlags & 4194304) == 4194304;
                Scroll |= (fieldData.ClearFieldFlags & 8388608) == 8388608;
                Comb &= !((fieldData.ClearFieldFlags & 16777216) == 16777216);
            }
        }
        
        /// <summary>
        /// Imports only the value; ReadOnly is lifted and restored the same way as in ImportFdfState.
        /// </summary>
        internal override void RemoveConfig(XfdfField fieldData)
        {
            bool readOnly = ReadOnly;

            ReadOnly = false;
            
            Value = fieldData.Value;
            Text = fieldData.Value;

            ReadOnly = readOnly;
        }
    }
}
