/*
 * Edits CsvParserSettings for one frmAutoProfiler. The constructor keeps the settings it is given,
 * or defaults when they are null. Load copies the values into the controls while _isLoading
 * suppresses change reports. After that, TextChanged passes each user edit to the form.
 * GetSettings writes the control values back into _settings, but only once Load has run. Before
 * that, it returns the stored settings untouched.
 */
using System;
using System.Windows.Forms;

using cyravik.AutoProfiler.Logic;
using cyravik.Contract.Configuration.AutoProfiler;

namespace cyravik.AutoProfiler.Configurator
{
    public partial class ctlCsvParser : UserControl
    {
        /// <summary>
        /// True while Load fills the controls, so the change events raised by that filling are not
        /// reported to the form as user edits.
        /// </summary>
        bool _isLoading = false;
        /// <summary>
        /// Stays false until Load has populated the controls, which keeps GetSettings from reading
        /// empty, unfilled controls.
        /// </summary>
        bool _settingsLoaded = false;
        frmAutoProfiler _apForm = null;
        CsvParserSettings _settings = null;

        public ctlCsvParser(frmAutoProfiler apForm, CsvParserSettings settings)
        {
            InitializeComponent();
            _apForm = apForm;
            _settings = clsHelper.CloneWithServiceStackText(settings);

            // Defaults: data starts at row 1, comma delimiter, double-quote quoting, no header
            // line, UTF8.
            if (_settings == null)
            {
                _settings = new CsvParserSettings
                {
                    DataStartsAtRow = 1,
                    DelimiterChar = ",",
                    QuoteChar = "\"",
                    FirstLineContainsHeaders = false,
                    FileEncoding = CsvFileEncoding.UTF8
                };
            }
        }

        private void ctlCsvParser_Load(object sender, EventArgs e)
        {
            _isLoading = true;

            chkFirstLineContainsHeaders.Checked = _settings.FirstLineContainsHeaders;
            txtDataStartsAtRow.Text = _settings.DataStartsAtRow.ToString();
            txtDelimiterChar.Text = _settings.DelimiterChar.ToString();
            txtQuoteChar.Text = _settings.QuoteChar.ToString();
            // Selects the item by the enum's name. GetSettings later parses the selected text back
            // with Enum.Parse.
            cboEncoding.SelectedItem = _settings.FileEncoding.ToString();
            
            _isLoading = false;
            _settingsLoaded = true;
        }

        private void TextChanged(object sender, EventArgs e)
        {
            if (_isLoading) return;
            _apForm.AutoProfiler_SettingChanged(sender, e);
        }

        public CsvParserSettings GetSettings()
        {
            if (_settingsLoaded)
            {
                int dataStartsAtRow;
                // Text that does not parse, such as an empty box, leaves the previous
                // DataStartsAtRow unchanged.
                if (int.TryParse(txtDataStartsAtRow.Text, out dataStartsAtRow))
                    _settings.DataStartsAtRow = dataStartsAtRow;

                // Only a single character is accepted. For example, ";" is kept, while "" or ";;"
                // falls back to ",".
                if (txtDelimiterChar.Text.Length == 1)
                    _settings.DelimiterChar = txtDelimiterChar.Text;
                else
                    _settings.DelimiterChar = ",";

                // As with the delimiter, any length other than one resets the quote to a double
                // quote.
                if (txtQuoteChar.Text.Length == 1)
                    _settings.QuoteChar = txtQuoteChar.Text;
                else
                    _settings.QuoteChar = "\"";

                _settings.FirstLineContainsHeaders = chkFirstLineContainsHeaders.Checked;

                _settings.FileEncoding = (CsvFileEncoding)Enum.Parse(typeof(CsvFileEncoding), cboEncoding.SelectedItem.ToString());
            }
            return _settings;
        }

        private void txtNumericOnly_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Char.IsDigit(e.KeyChar) || e.KeyChar == 8)//8:Backspace
            {
                e.Handled = false; ;
            }
            else
            {
                // Marking the key as handled drops it, so typing adds only digits to the box.
                // Backspace still works.
                e.Handled = true;
            }
        }
    }
}
