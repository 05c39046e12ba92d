/*
 * Holds PDF form fields in one of two modes: a document-level list tied to a PdfForm when no page
 * is set, or a page-level list when a page is set. Adding to a page-level list places each widget
 * on the page's annotations, merges a field into any field already present with the same name, and
 * registers new fields in the document form through DisposeSymbol. Removal mirrors this:
 * page-level removal drops that page's widgets and removes the field from the document form once
 * none remain, while document-level removal strips widgets from their pages. The internal helpers
 * call the base list methods so they skip these side effects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents collection of PDF interactive form fields.
    /// </summary>  
    public class PdfFieldCollection : Collection<PdfField>
    {
        PdfForm _form;
        /// <summary>
        /// When false, inserted widgets with rotation 0 inherit the page rotation.
        /// </summary>
        bool _useWidgetRotation;
        /// <summary>
        /// Non-null marks a page-level collection; null marks the document-level one, and most
        /// methods branch on this.
        /// </summary>
        PdfPage _page;

        internal PdfFieldCollection(PdfForm form)
        {
            _form = form;

            // Makes sure the form dictionary has a Fields array; an existing entry that is not a
            // PdfCosArray is replaced with an empty one.
            if (form != null)
            {
                PdfCosArray fields = form.CosDictionary[PdfNames.Fields] as PdfCosArray;

                if (fields == null)
                {
                    fields = new PdfCosArray();

                    form.CosDictionary[PdfNames.Fields] = fields;
                }
            }
        }

        internal bool ConnectRegistry
        {
            get
            {
                return _useWidgetRotation;
            }
            set
            {
                _useWidgetRotation = value;
            }
        }

        internal PdfPage UpdateActivator
        {
            get
            {
                return _page;
            }
            set
            {
                _page = value;
            }
        }

        /// <summary>
        /// Registers a field in the document-level list only, throwing on a page-level one. The
        /// field is appended through base.InsertItem, bypassing the page-only check, and is skipped
        /// when a field of that name is already listed.
        /// </summary>
        internal void DisposeSymbol(PdfField field)
        {            
            if(_page != null)
            {
                throw new InvalidOperationException("This method can be called only for document Fields.");
            }

            field.Form = _form;
            _form.AllocateCommand(field, field.Name);

            if (this[field.Name] == null)
            {
                base.InsertItem(this.Count, field);
            }
        }

        protected override void InsertItem(int index, PdfField newItem)
        {
            // Public additions are allowed only on page-level collections; document fields arrive
            // through DisposeSymbol.
            if (_page == null)
            {
                throw new ArgumentException("A form field can be added only to the Fields collection of a PdfPage.");
            }

            for (int i = 0; i < newItem.Widgets.Count; i++)
            {
                // For example, a widget with Rotation 0 on a page with Rotation 90 becomes 90
                // unless ConnectRegistry is true; a nonzero widget rotation is kept.
                if (newItem.Widgets[i].Rotation == 0 && !_useWidgetRotation)
                {
                    newItem.Widgets[i].Rotation = _page.Rotation;
                }

                _page.Annotations.Add(newItem.Widgets[i]);
            }

            bool isLocalParent = false;

            // A same-named field already on this page absorbs the new item's widgets, which are
            // first unlinked from it, and the new item itself is not inserted.
            if (this[newItem.Name] != null)
            {
                newItem.AttachStub();
                this[newItem.Name].AttachStub();

                for (int i = 0; i < newItem.Widgets.Count; i++)
                {
                    newItem.Widgets[i].Field = null;
                    this[newItem.Name].Widgets.Add(newItem.Widgets[i]);
                }

                isLocalParent = true;
            }

            // Otherwise a same-named document field absorbs the widgets and takes the new item's
            // place in this list; with no such field, the new item is registered in the document
            // form.
            if (_page.Document != null && !isLocalParent)
            {
                PdfField formField = _page.Document.Form.Fields[newItem.Name];

                if (formField != null)
                {
                    newItem.AttachStub();
                    formField.AttachStub();


                    for (int i = 0; i < newItem.Widgets.Count; i++)
                    {
                        newItem.Widgets[i].Field = null;
                        formField.Widgets.Add(newItem.Widgets[i]);
                    }

                    newItem = formField;
                }
                else
                {
                    _page.Document.Form.Fields.DisposeSymbol(newItem);
                }
            }

            if (!isLocalParent)
            {
                // Compares by instance, so a document field that is already listed is not added
                // twice.
                if (this.IndexOf(newItem) == -1)
                {
                    base.InsertItem(index, newItem);
                }
            }
        }

        protected override void RemoveItem(int index)
        {
            PdfField field = this[index];

            if (_page != null)
            {
                // Iterates backwards so removing a widget does not shift the ones still to be
                // checked.
                for (int i = field.Widgets.Count - 1; i >= 0; i--)
                {
                    if (field.Widgets[i].Page == _page)
                    {
                        field.Widgets.Remove(field.Widgets[i]);
                    }
                }


                // A field left without widgets is dropped from the document form, which runs that
                // collection's RemoveItem.
                if (field.Widgets.Count == 0)
                {
                    if (_page.Document != null)
                    {
                        _page.Document.Form.Fields.Remove(field);
                    }
                }
            }
            else
            {
                // Document-level removal takes every widget off its page's annotations before
                // detaching the field from the form.
                for (int i = field.Widgets.Count - 1; i >= 0; i--)
                {
                    field.Widgets[i].Page.Annotations.Remove(field.Widgets[i]);
                }

                _form.DetachDatabase(field);
            }

            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            int count = this.Count;

            if (_page != null)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    // RemoveAt runs RemoveItem for each field so its widgets and document
                    // registration are cleaned up.
                    this.RemoveAt(i);
                }
            }
            else
            {
                // Clearing every page's list removes their widgets and, once a field has no
                // widgets left, its document registration.
                for (int i = 0; i < _form.Document.Pages.Count; i++)
                {
                    if (_form.Document.Pages[i].Fields != null)
                    {
                        _form.Document.Pages[i].Fields.Clear();
                    }
                }
            }

            base.ClearItems();
        }

        /// <summary>
        /// Removes a field without widget or form side effects; does nothing if the instance is
        /// absent.
        /// </summary>
        internal void SaveToolbar(PdfField field)
        {
            int index = this.IndexOf(field);

            if (index != -1)
            {
                base.RemoveItem(index);
            }
        }

        /// <summary>
        /// Appends a field and sets its form only if that instance is not already listed.
        /// </summary>
        internal void JoinProcess(PdfField field)
        {
            if (this.IndexOf(field) == -1)
            {
                base.InsertItem(this.Count, field);
                field.Form = _form;
            }
        }

        internal void NavigateMemory(int insertPosition,PdfField newField)
        {
            if (this.IndexOf(newField) == -1)
            {
                base.InsertItem(insertPosition, newField);
            }
        }


        /// <summary>
        /// Finds the widget whose annotation dictionary is this exact instance, searching every
        /// field in order; returns null if none matches.
        /// </summary>
        internal PdfFieldWidget InsertGroup(PdfCosDictionary widgetDict)
        {
            for (int i = 0; i < this.Count; i++)
            {
                PdfFieldWidgetCollection widgets = this[i].Widgets;

                for (int j = 0; j < widgets.Count; j++)
                {
                    if (widgets[j].AnnotationDictionary == widgetDict)
                    {
                        return widgets[j];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets PdfField instance by unique field name.
        /// </summary>
        /// <param name="name">The unique field name.</param>
        /// <returns>A PdfField with the specified unique name; null if no field exist with such name.</returns>        
        public PdfField this[string name]
        {
            // Linear search returning the first field whose name matches exactly.
            get
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Name == name)
                    {
                        return this[i];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Removes PdfField instance by unique field name.
        /// </summary>
        /// <param name="name">The unique field name.</param>
        public void Remove(string name)
        {
            PdfField field = this[name];

            // Collection.Remove runs RemoveItem, so the usual widget and form cleanup applies; an
            // unknown name does nothing.
            if (field != null)
                this.Remove(field);
        }
    }
}
