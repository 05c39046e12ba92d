using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using cyravik.AutoProfiler.Logic;
using cyravik.AutoProfiler.Logic.DocContent.Barcode;
using cyravik.Contract.Configuration.AutoProfiler;

namespace cyravik.AutoProfiler.Configurator
{
    /// <summary>
    /// Edits the BarcodeParserSettings of a profile: the general switches and the list of single
    /// barcode readers. "Test" runs the barcode parser over a chosen file with GatherTestResults set
    /// and shows the results in frmBarcodeTestResults.
    /// </summary>
    public partial class ctlBarcodeParser : UserControl
    {
        private bool _isLoading = false;
        private bool _settingsLoaded = false;
        private frmAutoProfiler _apForm = null;
        private BarcodeParserSettings _settings = null;
        private BindingList<SingleBarcodeParserSettings> _barcodeParserList = null;

        public ctlBarcodeParser(frmAutoProfiler apForm, BarcodeParserSettings settings)
        {
            InitializeComponent();
            _apForm = apForm;

            // Works on a copy, so the caller's settings stay as they were until GetSettings hands
            // back the edited copy.
            _settings = clsHelper.CloneWithServiceStackText(settings);
            // Null falls back to the defaults the profile dialog gives a new barcode parser.
            if (_settings == null)
            {
                _settings = new BarcodeParserSettings() { AutomaticRecognition = true, ExpectedBarcodes = 1, RenderPdfPages = false, ConvertToPdf = true, ScanInterval = 1 };
            }
        }

        private void ctlBarcodeParser_Load(object sender, EventArgs e)
        {
            // Suppresses change notifications while the controls are being filled, so loading does
            // not mark the profile as changed.
            _isLoading = true;

            txtScanInterval.Text = _settings.ScanInterval.ToString();
            txtExpectedBarcodes.Text = _settings.ExpectedBarcodes.ToString();
            chkAutomaticRecognition.Checked = _settings.AutomaticRecognition;
            chkRenderPdfPages.Checked = _settings.RenderPdfPages;
            chkConvertToPdf.Checked = _settings.ConvertToPdf;
            chkConvertToBitonal.Checked = _settings.ConvertToBitonal;
            chkAppendMultipleMatchedBarcodes.Checked = _settings.AppendMultipleMatchedBarcodes;
            chkSkipBlankPages.Checked = _settings.SkipBlankPages;
            chkSkipPagesWithoutMatchingBarcodes.Checked = _settings.SkipPagesWithoutMatchingBarcodes;
            // A null value shows as unchecked, and GetSettings then writes false back, so null
            // does not survive a save.
            chkMarkDocAsPdfA.Checked = _settings.MarkDocAsPdfA.HasValue ? _settings.MarkDocAsPdfA.Value : false;

            // The grid's row edits land in the copied settings' own list when one exists;
            // GetSettings still copies it into a new list.
            _barcodeParserList = new BindingList<SingleBarcodeParserSettings>(_settings.BarcodeParserList ?? new List<SingleBarcodeParserSettings>());
            // Adding, removing or editing a reader row counts as a setting change, the same as
            // typing in a box.
            _barcodeParserList.ListChanged += (s, a) => TextChanged(s, a);
            dgvBarcodeParserList.DataSource = _barcodeParserList;

            _isLoading = false;
            _settingsLoaded = true;
        }

        private void TextChanged(object sender, EventArgs e)
        {
            if (_isLoading)
                return;

            _apForm.AutoProfiler_SettingChanged(sender, e);
        }

        private void txtNumericOnly_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits and backspace get through, but pasted text is not filtered here;
            // GetSettings handles what reaches it.
            e.Handled = !(char.IsDigit(e.KeyChar) || e.KeyChar == 8);
        }

        public BarcodeParserSettings GetSettings()
        {
            // Before Load has run, the settings come back untouched.
            if (_settingsLoaded)
            {
                int value;
                // An empty box gives 0. Text that does not parse, such as "99999999999" (beyond
                // int range), keeps the previous value.
                _settings.ScanInterval = (txtScanInterval.Text.Length > 0) ? (int.TryParse(txtScanInterval.Text, out value) ? value : _settings.ScanInterval) : 0;
                _settings.ExpectedBarcodes = (txtExpectedBarcodes.Text.Length > 0) ? (int.TryParse(txtExpectedBarcodes.Text, out value) ? value : _settings.ExpectedBarcodes) : 0;
                _settings.AutomaticRecognition = chkAutomaticRecognition.Checked;
                _settings.RenderPdfPages = chkRenderPdfPages.Checked;
                _settings.ConvertToPdf = chkConvertToPdf.Checked;
                _settings.ConvertToBitonal = chkConvertToBitonal.Checked;
                _settings.AppendMultipleMatchedBarcodes = chkAppendMultipleMatchedBarcodes.Checked;
                _settings.SkipBlankPages = chkSkipBlankPages.Checked;
                _settings.SkipPagesWithoutMatchingBarcodes = chkSkipPagesWithoutMatchingBarcodes.Checked;
                _settings.MarkDocAsPdfA = chkMarkDocAsPdfA.Checked;
                _settings.BarcodeParserList = new List<SingleBarcodeParserSettings>(_barcodeParserList);
            }
            return _settings;
        }

        /// <summary>
        /// Runs the parser page by page over a TIFF or PDF and shows what each reader found.
        /// </summary>
        private void btnTestBarcodeParser_Click(object sender, EventArgs e)
        {
            using (var oFile = new OpenFileDialog() { Filter = "PDF, TIFF|*.pdf;*.tif;*.tiff", CheckFileExists = true })
            {
                if (oFile.ShowDialog() != DialogResult.OK)
                    return;

                // Cloned so that GatherTestResults stays out of the settings this control hands
                // back.
                var testSettings = clsHelper.CloneWithServiceStackText(GetSettings());
                testSettings.GatherTestResults = true;
                var results = new Dictionary<int, Dictionary<string, List<BarcodeParserTestResult>>>();
                var parser = new BarcodeContentParser();
                try
                {
                    parser.Init(new AutoProfilerSettings() { DocContentParser = AutoProfilerSettings.DocContentParsers.BarcodeContentParser, DocContentParserSettings = testSettings });
                    parser.LoadSourceFile(oFile.FileName);
                    for (int page = 0; page < parser.GetNumberOfPages(); page++)
                    {
                        Dictionary<string, object> pageResults;
                        parser.GetFieldsWithoutPattern(page, out pageResults);
                        // Every page gets an entry, even with no results, so the results window
                        // lists all pages.
                        results[page] = new Dictionary<string, List<BarcodeParserTestResult>>();
                        if (pageResults != null)
                            foreach (var r in pageResults)
                                results[page][r.Key] = r.Value as List<BarcodeParserTestResult>;
                    }
                    parser.UnloadSourceFile();
                    parser.UnInit();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                var frm = new frmBarcodeTestResults();
                frm.LoadTestResults(results);
                frm.Show(this);
            }
        }
    }
}
