using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a PDF combo box field.
    /// </summary>
    public class PdfComboBoxField : PdfListField
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfComboBoxField"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public PdfComboBoxField(string name) : base(name)
        {
            HideServer(name);

            Type = PdfFieldType.ComboBox;

            // create field and widget dictionaries and set required fields as per PDF specification.
            //field dictionary
            HideServer(name);
            Type = PdfFieldType.ComboBox;

            FieldDictionary[PdfNames.FT] = PdfNames.Ch;
            // 131072 is bit 18 of the field flags (1 << 17), which marks a choice field as a combo
            // box.
            FieldDictionary[PdfNames.Ff] = new PdfCosNumber(131072);
            // The field and its single widget share one dictionary, so the annotation keys go in
            // beside the field keys.
            FieldDictionary[PdfNames.Type] = PdfNames.Annot;
            FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
            // A 1x1 placeholder rectangle keeps the widget dictionary valid until it is given a
            // real size.
            FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
            // Annotation flag 4 is the Print bit, so the widget is printed with the page.
            FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
            FieldDictionary[PdfNames.T] = new PdfCosString(name);
            FieldDictionary[PdfNames.Opt] = new PdfCosArray();
            PdfCosDictionary borderStyle = new PdfCosDictionary();
            borderStyle[PdfNames.S] = PdfNames.S;
            borderStyle[PdfNames.W] = new PdfCosNumber(1);
            FieldDictionary[PdfNames.BS] = borderStyle;
            // The root dictionary is worked out only after /T is set, because the lookup walks the
            // dictionary that now carries the name.
            RootDictionary = PdfFormFieldHelper.ExpandDottedName(FieldDictionary);

            // Widgets are built from the dictionary just filled in; since /Subtype is /Widget,
            // exactly one widget is made.
            LoadWidgets();

            // Widgets[0] is set up only after LoadWidgets has added it.
            Widgets[0].Font = new Graphics.PdfStandardFont(Graphics.PdfStandardFontFace.Helvetica, 10);
            Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
        }

        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="fieldDictionary"></param>
        /// <param name="isRootField"></param>
        internal PdfComboBoxField(string fieldName, PdfCosDictionary fieldDictionary, bool isRootField) : base(fieldName)
        {
            Type = PdfFieldType.ComboBox;

            // A missing or non-array /Opt is replaced by an empty array so option code always has
            // an array to read.
            PdfCosArray options = fieldDictionary[PdfNames.Opt] as PdfCosArray;
            if (options == null)
            {
                options = new PdfCosArray();
                fieldDictionary[PdfNames.Opt] = options;
            }

            FieldDictionary = fieldDictionary;
            // Only a root field takes the given name and looks up its root dictionary; a child
            // keeps the name the FieldDictionary setter built.
            if (isRootField)
            {
                name = fieldName;
                RootDictionary = PdfFormFieldHelper.ExpandDottedName(FieldDictionary);
            }

            LoadWidgets();

            // Options are read in after the widgets exist.
            PopulateField();
        }

        /// <summary>
        /// Gets or sets value indicating whether combo box has an editable text box or is just a drop down list.
        /// </summary>
        public bool Editable
        {
            get
            {
                return (FieldFlags & (int)Flags.ComboBoxEdit) == (int)Flags.ComboBoxEdit;
            }
            set
            {
                int flags = FieldFlags;
                if (value)
                {
                    flags |= (int)Flags.ComboBoxEdit;
                }
                else
                {
                    flags &= ~((int)Flags.ComboBoxEdit);
                }

                FieldFlags = flags;

                // The cached edit state is read back from the flag word after it is written, which
                // keeps the two in step.
                edit = Editable;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether combo box text is spell checked.
        /// </summary>
        public bool EnableSpellCheck
        {
            get
            {
                // A set bit means spell checking is off, so the getter returns the negation of the
                // bit.
                return !((FieldFlags & (int)Flags.ComboBoxDontSpellCheck) == (int)Flags.ComboBoxDontSpellCheck);
            }
            set
            {
                int flags = FieldFlags;
                if (value)
                {
                    flags &= ~((int)Flags.ComboBoxDontSpellCheck);
                }
                else
                {
                    flags |= (int)Flags.ComboBoxDontSpellCheck;
                }

                FieldFlags = flags;
            }
        }

        internal override void ImportFdfState(FdfFieldState options)
        {
            // ReadOnly is switched off around the SearchSymbol assignment and then restored, so a
            // read-only field can still take the new value.
            bool readOnly = ReadOnly;
            ReadOnly = false;

            SearchSymbol = options.Value;

            ReadOnly = readOnly;

            // Base flags are applied after the value, so ReadOnly may be changed again by the
            // options.
            base.ImportFdfState(options);

            if (options.FieldFlags != long.MaxValue)
            {
                // Each combo box flag is assigned straight from its bit, so any bit that is not
                // set clears that flag on the field.
                Editable = (options.FieldFlags & (int)Flags.ComboBoxEdit) == (int)Flags.ComboBoxEdit;
                Sort = (options.FieldFlags & (int)Flags.ComboBoxSort) == (int)Flags.ComboBoxSort;
                EnableSpellCheck = !((options.FieldFlags & (int)Flags.ComboBoxDontSpellCheck) == (int)Flags.ComboBoxDontSpellCheck);
                CommitOnSelectionChange = (options.FieldFlags & (int)Flags.ComboBoxCommitOnChange) == (int)Flags.ComboBoxCommitOnChange;
                return;
            }
            else if (options.SetFieldFlags != long.MaxValue)
            {
                Editable |= (options.SetFieldFlags & (int)Flags.ComboBoxEdit) == (int)Flags.ComboBoxEdit;
                Sort |= (options.SetFieldFlags & (int)Flags.ComboBoxSort) == (int)Flags.ComboBoxSort;
                EnableSpellCheck &= !((options.SetFieldFlags & (int)Flags.ComboBoxDontSpellCheck) == (int)Flags.ComboBoxDontSpellCheck);
                CommitOnSelectionChange |= (options.SetFieldFlags & (int)Flags.ComboBoxCommitOnChange) == (int)Flags.ComboBoxCommitOnChange;
            }

            // This set is inverted: a set bit turns Editable, Sort and commit-on-change off, and
            // turns spell checking on; like the set flags, it leaves the flags whose bits it lacks.
            if (options.ClearFieldFlags != long.MaxValue)
            {
                Editable &= !((options.ClearFieldFlags & (int)Flags.ComboBoxEdit) == (int)Flags.ComboBoxEdit);
                Sort &= !((options.ClearFieldFlags & (int)Flags.ComboBoxSort) == (int)Flags.ComboBoxSort);
                EnableSpellCheck |= (options.ClearFieldFlags & (int)Flags.ComboBoxDontSpellCheck) == (int)Flags.ComboBoxDontSpellCheck;
                CommitOnSelectionChange &= !((options.ClearFieldFlags & (int)Flags.ComboBoxCommitOnChange) == (int)Flags.ComboBoxCommitOnChange);
            }
        }
    }
}
