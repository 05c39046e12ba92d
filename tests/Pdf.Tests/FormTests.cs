/*
 * Tests form fields and annotations in two ways. Some tests read back a PDF that Ghostscript
 * builds from pdfmark operators, holding one text note and two widgets listed in the AcroForm.
 * Others build fields in memory, save them to a MemoryStream and reparse the bytes to check
 * appearance streams, widget kids, XML data, list selections, push buttons and calculated fields.
 * ImportFlags puts each field on a fresh page with Required already set before it applies an FDF
 * state, so the flag tests can see which flags an import keeps or changes.
 */
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
using Xunit;

namespace Pdf.Tests
{
    /// <summary>
    /// Form fields and annotations of a page: 014's PDF parser reads the field values,
    /// 017's OCR split lists annotation contents and fields; the PDF is one Ghostscript writes.
    /// </summary>
    public class FormTests
    {
        /// <summary>
        /// Each /ANN pdfmark makes one annotation: a Text note, a text widget (/FT /Tx) and a
        /// choice widget whose /Ff 131072 is the PDF Combo flag; /F 4 is the Print flag. The
        /// _objdef names {inv} and {cur} let the last pdfmark put both widgets into the catalog's
        /// /AcroForm /Fields array, which is what makes them form fields.
        /// </summary>
        private static byte[] FormPdf()
        {
            return DocumentTests.GhostscriptPdfProgram(
                "[ /Subtype /Text /Rect [72 700 92 720] /Contents (Please check) /ANN pdfmark " +
                "[ /_objdef {inv} /Subtype /Widget /Rect [72 600 300 620] /FT /Tx /T (InvoiceNo) /V (4711) /F 4 /ANN pdfmark " +
                "[ /_objdef {cur} /Subtype /Widget /Rect [72 550 300 570] /FT /Ch /Ff 131072 /Opt [(EUR) (USD)] /T (Currency) /V (USD) /F 4 /ANN pdfmark " +
                "[ {Catalog} << /AcroForm << /Fields [ {inv} {cur} ] >> >> /PUT pdfmark " +
                "showpage");
        }

        /// <summary>
        /// Only the fields of page 0 are read. A text box gives its Text and a list or combo field
        /// gives its Value as a string; because the dictionary is filled by indexer, a repeated
        /// field name keeps the last value.
        /// </summary>
        [Fact]
        public void ReadsFieldValuesOfPage()
        {
            PdfFile file = new PdfFile(new MemoryStream(FormPdf()));
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (PdfField field in file.ExtractPage(0).Fields)
            {
                if (field is PdfTextBoxField)
                {
                    values[field.Name] = (field as PdfTextBoxField).Text;
                }
                if (field is PdfListBoxField || field is PdfComboBoxField)
                {
                    values[field.Name] = field.Value as string;
                }
            }
            Assert.Equal("4711", values["InvoiceNo"]);
            Assert.Equal("USD", values["Currency"]);
        }

        /// <summary>
        /// A form loaded without page graphics, whose page content is one stream, is flattened:
        /// the fields leave the saved file and the note stays.
        /// </summary>
        [Fact]
        public void FlattensFieldsOfPageLoadedWithoutGraphics()
        {
            byte[] original = FormPdf();
            // Only page annotations and document form fields are switched on here.
            PdfDocumentFeatures features = new PdfDocumentFeatures();
            features.EnablePageAnnotations = true;
            features.EnableDocumentFormFields = true;
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(original), features);
            document.Form.FlattenFields();
            MemoryStream output = new MemoryStream();
            // The original bytes go into the stream before Save, so the file reloaded below is
            // those bytes followed by what Save writes.
            output.Write(original, 0, original.Length);
            document.Save(output);

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            // Assert.Single needs exactly one annotation left, so the two widgets must be gone and
            // only the note with its Contents may remain.
            Assert.Equal("Please check", Assert.Single(saved.Pages[0].Annotations).Contents);
            Assert.Empty(saved.Form.Fields);
        }

        [Fact]
        public void ListsAnnotationsAndFieldsOfPage()
        {
            PdfFixedDocument document = new PdfFixedDocument(new MemoryStream(FormPdf()));
            List<string> contents = new List<string>();
            // Widgets are annotations too, so they are walked here; they have no /Contents and are
            // skipped, which leaves only the note.
            foreach (PdfAnnotation annotation in document.Pages[0].Annotations)
            {
                if (!string.IsNullOrEmpty(annotation.Contents))
                {
                    contents.Add(annotation.Contents);
                }
            }
            Assert.Equal(new[] { "Please check" }, contents);
            Assert.Equal(2, document.Pages[0].Fields.Count);
            // The second field comes from the {cur} widget, and its Combo flag must make it a
            // combo box rather than a list box.
            Assert.IsType<PdfComboBoxField>(document.Pages[0].Fields[1]);
        }

        [Fact]
        public void CheckedAppearanceOfEscapedExportValueMatchesItsState()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPage page = document.Pages.Add();
            PdfCheckBoxField field = new PdfCheckBoxField("agree");
            PdfCheckBoxWidget widget = new PdfCheckBoxWidget();
            field.Widgets.Add(widget);
            page.Fields.Add(field);
            // The export value holds a space, and the widget uses it as its checked appearance
            // state name.
            widget.ExportValue = "A B";
            // The appearance is set before Checked so the state name and the /N entry both come
            // from the same export value.
            widget.CheckedStateNormalAppearance = new PdfAnnotationAppearance(10, 10);
            widget.Checked = true;
            MemoryStream output = new MemoryStream();
            document.Save(output);

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            PdfCosDictionary annotation = saved.Pages[0].Annotations[0].CosDictionary;
            PdfCosDictionary normal = (PdfCosDictionary)((PdfCosDictionary)annotation["/AP"])["/N"];
            // /AS must name the same state that keys the stream in the /N dictionary, or the
            // checked widget has no appearance to show.
            Assert.Equal("/A B", annotation["/AS"].ToString());
            Assert.IsType<PdfCosStream>(normal["/A B"]);
        }

        [Fact]
        public void ReplacedAndClearedWidgetsLeaveTheirField()
        {
            PdfTextBoxField first = new PdfTextBoxField("first");
            PdfTextBoxWidget replaced = new PdfTextBoxWidget();
            PdfTextBoxWidget cleared = new PdfTextBoxWidget();
            first.Widgets.Add(replaced);
            // Replacing a widget through the indexer must take the old widget's dictionary out of
            // /Kids and put the new one in.
            first.Widgets[first.Widgets.IndexOf(replaced)] = cleared;
            // The kids array is taken once here and checked again after Clear, which shows that
            // widgets moved to another field are not added back to the first field's array.
            PdfCosArray kids = (PdfCosArray)first.CosDictionary["/Kids"];
            Assert.Equal(-1, kids.IndexOf(replaced.CosDictionary));
            Assert.NotEqual(-1, kids.IndexOf(cleared.CosDictionary));

            first.Widgets.Clear();
            PdfTextBoxField second = new PdfTextBoxField("second");
            second.Widgets.Add(replaced);
            second.Widgets.Add(cleared);
            Assert.Equal(0, kids.Length);
        }

        [Fact]
        public void XmlDataOfDigitNamedFieldRoundTrips()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            // XML element names cannot begin with a digit, so the name "1st" cannot be used as an
            // element name unchanged; the test only checks that the value comes back through
            // ImportData.
            PdfTextBoxField field = new PdfTextBoxField("1st");
            field.Widgets.Add(new PdfTextBoxWidget());
            document.Pages.Add().Fields.Add(field);
            field.Text = "4711";
            MemoryStream data = new MemoryStream();
            document.Form.ExportData(data, PdfFormDataFormat.XML, "form.pdf");

            // The text is changed before the import so the assert proves that the import wrote
            // "4711" again.
            field.Text = "0";
            document.Form.ImportData(new MemoryStream(data.ToArray()), PdfFormDataFormat.XML);
            Assert.Equal("4711", field.Text);
        }

        [Fact]
        public void ListFieldSelectionChangesKeepTheNewValue()
        {
            PdfComboBoxField currency = new PdfComboBoxField("currency");
            currency.Editable = true;
            currency.Items.Add(new PdfListItem("EUR", "EUR"));
            currency.Items.Add(new PdfListItem("USD", "USD"));
            // An index is selected first so the assert shows that a free value on an editable
            // combo box replaces that selection.
            currency.SelectedIndex = 0;
            currency.Value = "CHF";
            Assert.Equal("CHF", currency.Value);

            PdfListBoxField countries = new PdfListBoxField("countries");
            countries.MultiSelect = true;
            countries.Items.Add(new PdfListItem("Germany", "DE"));
            countries.Items.Add(new PdfListItem("France", "FR"));
            countries.SelectedIndexes = new int[] { 0, 1 };
            // Setting the indexes to null clears the whole selection, so SelectedIndex falls back
            // to -1 even though two items were selected.
            countries.SelectedIndexes = null;
            Assert.Equal(-1, countries.SelectedIndex);
        }

        [Fact]
        public void LoadedButtonWithIconTakesNewCaption()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPushButtonField print = new PdfPushButtonField("print");
            document.Pages.Add().Fields.Add(print);
            PdfPushButtonWidget button = (PdfPushButtonWidget)print.Widgets[0];
            button.VisualRectangle = new PdfVisualRectangle(72, 72, 120, 30);
            button.Icon = new PdfFormXObject(16, 16);
            MemoryStream output = new MemoryStream();
            document.Save(output);

            // The widget is reloaded from saved bytes, so Caption is set on a button whose icon
            // came from the file, not from memory.
            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            PdfPushButtonWidget loaded = (PdfPushButtonWidget)saved.Pages[0].Fields[0].Widgets[0];
            loaded.Caption = "Print";
            Assert.Equal("Print", loaded.Caption);
        }

        [Fact]
        public void IconOnlyButtonWithoutCaptionDrawsItsIcon()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfPushButtonField print = new PdfPushButtonField("print");
            document.Pages.Add().Fields.Add(print);
            PdfPushButtonWidget button = (PdfPushButtonWidget)print.Widgets[0];
            button.VisualRectangle = new PdfVisualRectangle(72, 72, 30, 30);
            button.Icon = new PdfFormXObject(16, 16);
            button.IconLayout = PdfPushButtonIconLayout.IconOnly;
            MemoryStream output = new MemoryStream();
            document.Save(output);

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            PdfCosStream normal = (PdfCosStream)((PdfCosDictionary)saved.Pages[0].Annotations[0].CosDictionary["/AP"])["/N"];
            // The Do operator paints an XObject, so its presence in the normal appearance stream
            // shows that the icon is drawn when there is no caption.
            Assert.Contains(" Do", System.Text.Encoding.ASCII.GetString(normal.Stream));
        }

        [Fact]
        public void LoadedFormListsItsCalculatedFields()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfTextBoxField total = new PdfTextBoxField("total");
            total.Widgets.Add(new PdfTextBoxWidget());
            document.Pages.Add().Fields.Add(total);
            document.Form.CalculatedFields.Add(total);
            MemoryStream output = new MemoryStream();
            document.Save(output);

            PdfFixedDocument saved = new PdfFixedDocument(new MemoryStream(output.ToArray()));
            // The saved form must rebuild its calculated field list from the file, and that list
            // must point at the same field the Fields collection returns by name.
            Assert.Equal(new[] { saved.Form.Fields["total"] }, saved.Form.CalculatedFields);
            saved.Form.CalculatedFields.RemoveAt(0);
            // Removing from the loaded list must also empty the /CO array in the form's
            // dictionary.
            Assert.Equal(0, ((PdfCosArray)saved.Form.CosDictionary["/CO"]).Length);
        }

        /// <summary>
        /// A list box gets a list widget and any other field gets a text widget. Setting Required
        /// to true (flag value 2) before the import lets callers see whether the import keeps flags
        /// it does not touch.
        /// </summary>
        private static T ImportFlags<T>(T field, FdfFieldState state) where T : PdfField
        {
            field.Widgets.Add(field is PdfListBoxField ? (PdfFieldWidget)new PdfListBoxWidget() : new PdfTextBoxWidget());
            new PdfFixedDocument().Pages.Add().Fields.Add(field);
            field.Required = true;
            state.Value = "x";
            field.ImportFdfState(state);
            return field;
        }

        [Fact]
        public void ImportedNoExportBitLeavesFieldOutOfSubmit()
        {
            // 4 is the NoExport flag. Setting it through FieldFlags or SetFieldFlags turns Export
            // off, and clearing it turns Export back on for a field that had it off.
            Assert.False(ImportFlags(new PdfTextBoxField("note"), new FdfFieldState { FieldFlags = 4 }).Export);
            Assert.False(ImportFlags(new PdfTextBoxField("note"), new FdfFieldState { SetFieldFlags = 4 }).Export);
            Assert.True(ImportFlags(new PdfTextBoxField("note") { Export = false }, new FdfFieldState { ClearFieldFlags = 4 }).Export);
        }

        [Fact]
        public void ImportedSetOrClearFlagsAloneDecideListAndTextFlags()
        {
            // 524288 is the Sort flag, and setting it alone must not also turn on
            // CommitOnSelectionChange (67108864).
            PdfListBoxField sorted = ImportFlags(new PdfListBoxField("list"), new FdfFieldState { SetFieldFlags = 524288 });
            Assert.True(sorted.Sort);
            Assert.False(sorted.CommitOnSelectionChange);
            // Clearing FileSelect (8192) and RichText (16777216) must leave Multiline (4096) set.
            Assert.True(ImportFlags(new PdfTextBoxField("note") { Multiline = true }, new FdfFieldState { ClearFieldFlags = 8192 | 16777216 }).Multiline);
        }

        [Fact]
        public void ImportedSetAndClearFlagsKeepTheOtherFlags()
        {
            // Setting NoExport must leave both Required from ImportFlags and Multiline in place.
            PdfTextBoxField set = ImportFlags(new PdfTextBoxField("note") { Multiline = true }, new FdfFieldState { SetFieldFlags = 4 });
            Assert.True(set.Required && set.Multiline);
            // Clearing NoExport must keep Required and must not turn on ReadOnly or Multiline.
            PdfTextBoxField cleared = ImportFlags(new PdfTextBoxField("note"), new FdfFieldState { ClearFieldFlags = 4 });
            Assert.True(cleared.Required);
            Assert.False(cleared.ReadOnly || cleared.Multiline);
        }
    }
}
