/*
 * Wraps one form field's COS dictionary and exposes its name, value, flags, actions and widget
 * annotations. Assigning FieldDictionary rebuilds the fully qualified name from the /T entries up
 * the /Parent chain and reloads the JavaScript actions from /AA, while property setters write
 * their changes straight back to the dictionary. Each flag property toggles one bit of /Ff through
 * FieldFlags. Type must be set before LoadWidgets, because CreateWidget picks the widget class
 * from it. Widgets come either from the field dictionary itself, when it doubles as a widget, or
 * from its /Kids. ImportFdfState merges flag values from FDF data into those properties.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents a PDF field.
    /// </summary>
    public class PdfField
    {
        /// <summary>
        /// The field's own dictionary. It is returned by both FieldDictionary and CosDictionary,
        /// and every flag, value and action is read from and written to it.
        /// </summary>
        private PdfCosDictionary cosDictionary;
        /// <summary>
        /// Set from PdfFormFieldHelper.ExpandDottedName whenever the field is created or renamed.
        /// </summary>
        private PdfCosDictionary rootDictionary;
        /// <summary>
        /// Represents flag indicating update is in progress.
        /// </summary>
        protected bool updateInProgress;
        private PdfForm form;
        private PdfFieldWidgetCollection widgets;
        /// <summary>
        /// Starts as Unknown and decides which widget class CreateWidget builds.
        /// </summary>
        private PdfFieldType fieldType;
        /// <summary>
        /// Represents a field name.
        /// </summary>
        protected string name;
        /// <summary>
        /// Represents a field value.
        /// </summary>
        protected object value;
        /// <summary>  
        /// Represents a field default value.  
        /// </summary>  
        protected object defaultValue;
        /// <summary>
        /// Cached action objects. LoadActions fills them from /AA, and their setters write them
        /// back through SetAdditionalAction.
        /// </summary>
        private PdfJavaScriptAction keyPressAction;
        private PdfJavaScriptAction formatAction;
        private PdfJavaScriptAction validateAction;
        private PdfJavaScriptAction calculateAction;

        /// <summary>
        /// Initializes new instance of PdfField class.
        /// </summary>
        internal PdfField(string fieldName)
        {
            // The name is stored as given, without the HideServer check that the Name setter and
            // subclasses apply.
            name = fieldName;
            widgets = new PdfFieldWidgetCollection(this);
            fieldType = PdfFieldType.Unknown;
            // A placeholder dictionary that stays until a subclass assigns FieldDictionary or
            // fills this one.
            cosDictionary = new PdfCosDictionaryContainer();
        }

        internal PdfCosDictionary FieldDictionary
        {
            get
            {
                return cosDictionary;
            }
            // Assigning a dictionary also rebuilds name and the cached actions, so a new
            // dictionary is set through this setter rather than the field.
            set
            {
                cosDictionary = value;
                string text = "";
                PdfCosDictionary current = cosDictionary;

                bool flag = true;

                while (true)
                {
                    // The loop joins partial names from the field upward with dots. For example, a
                    // field with /T "city", whose parent has /T "address", whose parent has no /T,
                    // gets the name "address.city". An empty /T is only accepted on the first
                    // dictionary, where flag is still true. On any ancestor it stops the walk.
                    string partialName = current.GetKeyValueAsString("/T", "");

                    if (partialName == "" && !flag)
                    {
                        break;
                    }
                    else if (text != "")
                    {
                        text = partialName + "." + text;
                    }
                    else
                    {
                        text = partialName;
                    }

                    PdfCosDictionary parent = current[PdfNames.Parent]
  as PdfCosDictionary;
                    flag = false;
                    // Also stops when a dictionary names itself as its parent, which would
                    // otherwise loop forever.
                    if (parent == null || object.ReferenceEquals(parent, current))
                    {
                        break;
                    }

                    current = parent;
                }

                name = text;
                // Runs after cosDictionary is replaced, since LoadActions reads /AA from the new
                // dictionary.
                LoadActions();
            }
        }

        internal PdfCosDictionary RootDictionary
        {
            get
            {
                return rootDictionary;
            }
            set
            {
                rootDictionary = value;
            }
        }

        /// <summary>
        /// Lists the field's ancestors below the dictionary that holds a /Fields array, ordered
        /// from the outermost one down to the field's own dictionary, which is always last. For
        /// example, a field F whose parent P sits under a dictionary with /Fields yields [P, F]. A
        /// field with no parent yields [F].
        /// </summary>
        internal List<PdfCosDictionary> PublishDevice
        {
            get
            {
                List<PdfCosDictionary> list = new List<PdfCosDictionary>();
                list.Add(cosDictionary);
                PdfCosDictionary current = cosDictionary;

                while (true)
                {
                    PdfCosDictionary parent = current[PdfNames.Parent]
    as PdfCosDictionary;

                    if (parent == null)
                    {
                        break;
                    }

                    current = parent;

                    if (current[PdfNames.Fields] is PdfCosArray)
                    {
                        break;
                    }

                    // Inserting at the front keeps the outermost ancestor first.
                    list.Insert(0, current);
                }

                return list;
            }
        }

        /// <summary>
        /// A missing /Ff reads as 0. The setter always writes a number, even 0.
        /// </summary>
        internal int FieldFlags
        {
            get
            {
                return cosDictionary.GetKeyValueAsInt("/Ff", 0);
            }
            set
            {
                cosDictionary[PdfNames.Ff] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Internal access to updateInProgress, which subclasses also see directly as a protected
        /// field.
        /// </summary>
        internal bool ListDevice
        {
            get
            {
                return updateInProgress;
            }
            set
            {
                updateInProgress = value;
            }
        }

        /// <summary>
        /// Gets dictionary representing PDF field.
        /// </summary>
        public PdfCosDictionary CosDictionary
        {
            get
            {
                return cosDictionary;
            }
        }

        /// <summary>
        /// Gets the form.
        /// </summary>
        /// <value>The form.</value>
        public PdfForm Form
        {
            get
            {
                return form;
            }
            internal set
            {
                form = value;
            }
        }

        /// <summary>
        /// Gets collection of field widget annotations.
        /// </summary>
        public PdfFieldWidgetCollection Widgets
        {
            get
            {
                return widgets;
            }
        }

        /// <summary>
        /// Gets field type.
        /// </summary>
        public PdfFieldType Type
        {
            get
            {
                return fieldType;
            }
            internal set
            {
                fieldType = value;
            }
        }

        /// <summary>
        /// Gets or sets a field name.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Validation runs first, so an invalid name throws before the form or the
                // dictionary is changed.
                HideServer(value);

                if (Form != null)
                {
                    // When the form already holds a field under the new name, SaveToolbar is
                    // called with this field on the form's collection and on every page's
                    // collection before the rename goes on.
                    if (Form.Fields[value] != null)
                    {
                        Form.Fields.SaveToolbar(this);

                        for (int i = 0; i < Form.Document.Pages.Count; i++)
                        {
                            Form.Document.Pages[i].Fields.SaveToolbar(this);
                        }
                    }
                    Form.DetachDatabase(this);
                }

                // /T receives the whole value, dots included, and the root dictionary is then
                // recomputed from the updated dictionary.
                FieldDictionary[PdfNames.T] = new PdfCosString(value);
                rootDictionary = PdfFormFieldHelper.ExpandDottedName(cosDictionary);

                if (Form != null)
                {
                    // The form is told about the new name before the name field itself changes.
                    Form.AllocateCommand(this, value);
                }

                name = value;
            }
        }

        /// <summary>
        /// Gets or sets a field value.
        /// </summary>
        public object Value
        {
            get
            {
                return GetFieldValue();
            }
            set
            {
                SetFieldValue(value);
            }
        }

        /// <summary>  
        /// Gets or sets a field default value.  
        /// </summary>  
        public object DefaultValue
        {
            get
            {
                return GetFieldDefaultValue();
            }
            set
            {
                SetFieldDefaultValue(value);
            }
        }

        /// <summary>
        /// Gets or sets a field alternate name.
        /// </summary>
        /// <returns>
        /// The field alternate name.
        /// </returns>
        public virtual string AlternateName
        {
            get
            {
                return cosDictionary.GetKeyValueAsString("/TU", null);
            }
            set
            {
                // The dictionary is only written when the text differs. A null value writes null
                // to /TU. The mapping name below does the same with /TM.
                if (value != AlternateName)
                {
                    if (value != null)
                    {
                        cosDictionary[PdfNames.TU] = new PdfCosString(value);
                    }
                    else
                    {
                        cosDictionary[PdfNames.TU] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a field mapping name.
        /// </summary>
        /// <returns>
        /// The field mapping name.
        /// </returns>
        public string MappingName
        {
            get
            {
                return cosDictionary.GetKeyValueAsString("/TM", null);
            }
            set
            {
                if (value != MappingName)
                {
                    if (value != null)
                    {
                        cosDictionary[PdfNames.TM] = new PdfCosString(value);
                    }
                    else
                    {
                        cosDictionary[PdfNames.TM] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether field is read only.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return (FieldFlags & (int)Flags.ReadOnly) == (int)Flags.ReadOnly;
            }
            set
            {
                int flags = FieldFlags;
                if (value)
                {
                    flags |= (int)Flags.ReadOnly;
                }
                else
                {
                    flags &= ~((int)Flags.ReadOnly);
                }
                FieldFlags = flags;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether field is required.
        /// </summary>
        public bool Required
        {
            get
            {
                return (FieldFlags & (int)Flags.Required) == (int)Flags.Required;
            }
            set
            {
                int flags = FieldFlags;
                if (value)
                {
                    flags |= (int)Flags.Required;
                }
                else
                {
                    flags &= ~((int)Flags.Required);
                }

                FieldFlags = flags;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether field is exported and part of submit operation.
        /// </summary>
        public bool Export
        {
            get
            {
                // This bit is inverted: Export is true while the NoExport bit is clear, and
                // setting Export to false sets the bit.
                return !((FieldFlags & (int)Flags.NoExport) == (int)Flags.NoExport);
            }
            set
            {
                int flags = FieldFlags;
                if (value)
                {
                    flags &= ~((int)Flags.NoExport);
                }
                else
                {
                    flags |= (int)Flags.NoExport;
                }
                FieldFlags = flags;
            }
        }

        /// <summary>
        /// Gets or sets a field key press action.
        /// </summary>
        public PdfJavaScriptAction KeyPressAction
        {
            get
            {
                return keyPressAction;
            }
            set
            {
                keyPressAction = value;
                // Setting null removes the /K entry, and /AA too once it is left empty.
                SetAdditionalAction("/K", keyPressAction);
            }
        }

        /// <summary>
        /// Gets or sets a field format action.
        /// </summary>
        public PdfJavaScriptAction FormatAction
        {
            get
            {
                return formatAction;
            }
            set
            {
                formatAction = value;
                SetAdditionalAction("/F", formatAction);
            }
        }

        /// <summary>
        /// Gets or sets a field validation action.
        /// </summary>
        public PdfJavaScriptAction ValidateAction
        {
            get
            {
                return validateAction;
            }
            set
            {
                validateAction = value;
                SetAdditionalAction("/V", validateAction);
            }
        }

        /// <summary>
        /// Gets or sets a field calculation action.
        /// </summary>
        public PdfJavaScriptAction CalculateAction
        {
            get
            {
                return calculateAction;
            }
            set
            {
                calculateAction = value;
                SetAdditionalAction("/C", calculateAction);
            }
        }

        /// <summary>
        /// Gets a casted field value.
        /// </summary>
        protected virtual object GetFieldValue()
        {
            // A missing /V reads as an empty string. Subclasses override this to return their own
            // value form.
            return cosDictionary.GetKeyValueAsString("/V", "");
        }

        /// <summary>
        /// Sets a casted field value.
        /// </summary>
        /// <param name="value">The value.</param>
        protected virtual void SetFieldValue(object value)
        {
            if (value != Value)
            {
                // Any value is stored as its ToString text. For example, 42 becomes "42", and null
                // becomes an empty string.
                string str = value != null ? value.ToString() : "";
                cosDictionary[PdfNames.V] = new PdfCosString(str);
            }
        }

        /// <summary>  
        /// Gets a casted field default value.  
        /// </summary>  
        protected virtual object GetFieldDefaultValue()
        {
            return cosDictionary.GetKeyValueAsString("/DV", "");
        }

        /// <summary>  
        /// Sets a casted field default value.  
        /// </summary>  
        /// <param name="value">The value.</param>  
        protected virtual void SetFieldDefaultValue(object value)
        {
            if (value != DefaultValue)
            {
                string str = value != null ? value.ToString() : "";
                cosDictionary[PdfNames.DV] = new PdfCosString(str);
            }
        }

        /// <summary>
        /// Creates field appearance.
        /// </summary>
        protected internal virtual void CreateAppearance()
        {
        }

        internal void AttachStub()
        {
            // Only a field whose dictionary is also its widget is handled here. Other fields are
            // left unchanged.
            if (cosDictionary.GetKeyValueAsString("/Subtype", "") == "/Widget")
            {
                int index = -1;
                // The widget's position in the page's annotation list is taken before its
                // dictionary is swapped, and -1 means it is not on a page.
                if (widgets[0].Page != null)
                {
                    if (widgets[0].Page.Annotations != null)
                    {
                        index = widgets[0].Page.Annotations.IndexOf(widgets[0]);
                    }
                }

                // When SplitWidget returns a dictionary, the widget takes it as its annotation
                // dictionary and the page's /Annots entry at the same index is replaced, so the
                // page refers to that dictionary.
                PdfCosDictionary ancestor = PdfFormFieldHelper.SplitWidget(cosDictionary);
                if (ancestor != null)
                {
                    widgets[0].AnnotationDictionary = ancestor;
                    if (index != -1)
                    {
                        (widgets[0].Page.ContentStreamContainer[PdfNames.Annots] as PdfCosArray)[index] = ancestor;
                    }
                }
            }
        }

        /// <summary>
        /// Checks a dotted field name and throws on failure. Null or empty gives
        /// ArgumentNullException. Any part that is empty or only whitespace gives
        /// ArgumentException. For example, "a..b", ".a" and "a. .b" are rejected, while "a.b"
        /// passes.
        /// </summary>
        internal void HideServer(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentNullException("name", "Name cannot be null or empty.");
            }

            string[] array = fieldName.Split('.');
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].Trim() == "")
                {
                    throw new ArgumentException("Invalid field name \"" + fieldName + "\". Empty string is not allowed between dots (.)", "name");
                }
            }
        }

        /// <summary>
        /// Appends to widgets without clearing it, so it is called once per field and after Type is
        /// set. A merged field yields one widget built on its own dictionary. Otherwise each
        /// dictionary in /Kids becomes a widget, and other array entries are skipped.
        /// </summary>
        internal void LoadWidgets()
        {
            if (cosDictionary.GetKeyValueAsString("/Subtype", "") == "/Widget")
            {
                PdfFieldWidget widget = CreateWidget(cosDictionary);
                widgets.Add(widget);
                return;
            }

            PdfCosArray kids = cosDictionary[PdfNames.Kids] as PdfCosArray;

            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;

                    if (kid != null)
                    {
                        PdfFieldWidget kidWidget = CreateWidget(kid);
                        widgets.Add(kidWidget);
                    }
                }
            }
        }

        /// <summary>
        /// Maps fieldType to the matching widget class, wrapping the given dictionary. Unknown
        /// falls back to a plain PdfFieldWidget.
        /// </summary>
        private PdfFieldWidget CreateWidget(PdfCosDictionary widgetDictionary)
        {
            PdfFieldWidget result = null;
            switch (fieldType)
            {
                case PdfFieldType.TextBox:
                    result = new PdfTextBoxWidget(widgetDictionary);
                    break;
                case PdfFieldType.PushButton:
                    result = new PdfPushButtonWidget(widgetDictionary);
                    break;
                case PdfFieldType.CheckBox:
                    result = new PdfCheckBoxWidget(widgetDictionary);
                    break;
                case PdfFieldType.RadioButton:
                    result = new PdfRadioButtonWidget(widgetDictionary);
                    break;
                case PdfFieldType.ComboBox:
                    result = new PdfComboBoxWidget(widgetDictionary);
                    break;
                case PdfFieldType.ListBox:
                    result = new PdfListBoxWidget(widgetDictionary);
                    break;
                case PdfFieldType.Signature:
                    result = new PdfSignatureWidget(widgetDictionary);
                    break;
                case PdfFieldType.Unknown:
                    result = new PdfFieldWidget(widgetDictionary);
                    break;
            }
            return result;
        }

        private void LoadActions()
        {
            // Only entries that are dictionaries under /C, /F, /V and /K of /AA become actions.
            // With no /AA, nothing is loaded.
            PdfCosDictionary additionalActions = FieldDictionary[PdfNames.AA] as PdfCosDictionary;
            if (additionalActions != null)
            {
                PdfCosDictionary calculate = additionalActions[PdfNames.C] as PdfCosDictionary;
                if (calculate != null)
                {
                    calculateAction = new PdfJavaScriptAction(calculate);
                }

                PdfCosDictionary format = additionalActions[PdfNames.F] as PdfCosDictionary;
                if (format != null)
                {
                    formatAction = new PdfJavaScriptAction(format);
                }

                PdfCosDictionary validate = additionalActions[PdfNames.V] as PdfCosDictionary;
                if (validate != null)
                {
                    validateAction = new PdfJavaScriptAction(validate);
                }

                PdfCosDictionary keyPress = additionalActions[PdfNames.K] as PdfCosDictionary;
                if (keyPress != null)
                {
                    keyPressAction = new PdfJavaScriptAction(keyPress);
                }
            }
        }

        /// <summary>
        /// A non-null action is stored under key, and /AA is created first if it is missing. A null
        /// action clears the key, and when /AA then reports no entries, the /AA entry itself is set
        /// to null.
        /// </summary>
        private void SetAdditionalAction(string key, PdfAction action)
        {
            if (action != null)
            {
                PdfCosDictionary additionalActions = FieldDictionary[PdfNames.AA] as PdfCosDictionary;

                if (additionalActions == null)
                {
                    additionalActions = new PdfCosDictionary();
                    FieldDictionary[PdfNames.AA] = additionalActions;
                }

                additionalActions[key] = action.CosAction;
            }
            else
            {
                PdfCosDictionary existingActions = FieldDictionary[PdfNames.AA] as PdfCosDictionary;

                if (existingActions != null)
                {
                    existingActions[key] = null;

                    if (existingActions.Count == 0)
                    {
                        FieldDictionary[PdfNames.AA] = null;
                    }
                }
            }
        }

        internal virtual void ImportFdfState(FdfFieldState options)
        {
            // long.MaxValue marks a flag set as absent. A full FieldFlags value replaces all three
            // properties and returns, so the set and clear values are ignored.
            if (options.FieldFlags != long.MaxValue)
            {
                ReadOnly = (options.FieldFlags & (int)Flags.ReadOnly) == (int)Flags.ReadOnly;
                Required = (options.FieldFlags & (int)Flags.Required) == (int)Flags.Required;
                // Export is set to false when the NoExport bit is set.
                Export = !((options.FieldFlags & (int)Flags.NoExport) == (int)Flags.NoExport);
                return;
            }
            else if (options.SetFieldFlags != long.MaxValue)
            {
                ReadOnly |= (options.SetFieldFlags & (int)Flags.ReadOnly) == (int)Flags.ReadOnly;
                Required |= (options.SetFieldFlags & (int)Flags.Required) == (int)Flags.Required;
                Export &= !((options.SetFieldFlags & (int)Flags.NoExport) == (int)Flags.NoExport);
            }
            // The second and third sets change only the flags whose bits they hold; in the third a
            // set bit clears ReadOnly and Required, and sets Export to true.
            if (options.ClearFieldFlags != long.MaxValue)
            {
                // Clear runs after set. For example, with the ReadOnly bit in both SetFieldFlags
                // and ClearFieldFlags, ReadOnly ends false.
                ReadOnly &= !((options.ClearFieldFlags & (int)Flags.ReadOnly) == (int)Flags.ReadOnly);
                Required &= !((options.ClearFieldFlags & (int)Flags.Required) == (int)Flags.Required);
                Export |= (options.ClearFieldFlags & (int)Flags.NoExport) == (int)Flags.NoExport;
            }
        }

        internal virtual void RemoveConfig(XfdfField data)
        {
            // Goes through the Value setter, so a subclass's SetFieldValue decides how the XFDF
            // value is stored.
            Value = data.Value;
        }

        internal virtual void ResolveMemory(string[] values)
        {
            // Only the first entry is used. An empty array throws IndexOutOfRangeException.
            Value = values[0];
        }
    }
}
