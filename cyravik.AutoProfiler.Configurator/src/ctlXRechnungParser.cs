/*
 * Edits the XSLT preparation text of XRechnungParserSettings in a text editor with XML
 * highlighting, on behalf of one frmAutoProfiler. The text is loaded on Load while _isLoading
 * suppresses change reports. Later edits are passed to the form. GetSettings copies the editor
 * text back into _settings only after Load has run.
 */
using System;
using System.Windows.Forms;

using cyravik.AutoProfiler.Logic;
using cyravik.Contract.Configuration.AutoProfiler;

namespace cyravik.AutoProfiler.Configurator
{
    public partial class ctlXRechnungParser : UserControl
    {
        bool _isLoading = false;
        bool _settingsLoaded = false;
        frmAutoProfiler _apForm = null;
        XRechnungParserSettings _settings = null;

        public ctlXRechnungParser(frmAutoProfiler apForm, XRechnungParserSettings settings)
        {
            InitializeComponent();
            _apForm = apForm;
            _settings = clsHelper.CloneWithServiceStackText(settings);

            // Null settings are replaced by a new instance, so GetSettings never returns null.
            if (_settings == null)
            {
                _settings = new XRechnungParserSettings();
            }
        }

        private void ctlXmlParser_Load(object sender, EventArgs e)
        {
            _isLoading = true;

            // Uses the "XML" mode, which the editor looks up among its available syntax modes.
            txtXsltPreparation.SetHighlighting("XML");
            txtXsltPreparation.Text = _settings.XsltPreparation;
            
            _isLoading = false;
            _settingsLoaded = true;
        }

        private void TextChanged(object sender, EventArgs e)
        {
            if (_isLoading) return;
            _apForm.AutoProfiler_SettingChanged(sender, e);
        }

        public XRechnungParserSettings GetSettings()
        {
            // Before Load, the editor is empty, so the stored XsltPreparation is returned
            // unchanged rather than being overwritten with blank text.
            if (_settingsLoaded)
            {
                _settings.XsltPreparation = txtXsltPreparation.Text;
            }
            return _settings;
        }
    }
}
