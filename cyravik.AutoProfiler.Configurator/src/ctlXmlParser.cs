/*
 * Edits the XSLT preparation text of XmlParserSettings in a text editor with XML highlighting, on
 * behalf of one frmAutoProfiler. Load fills the editor while _isLoading suppresses change reports,
 * and later edits are passed to the form. A button replaces the editor text with an embedded XSLT
 * template and asks for confirmation before overwriting existing text. GetSettings copies the
 * editor text back into _settings only after Load has run.
 */
using System;
using System.Windows.Forms;

using cyravik.AutoProfiler.Logic;
using cyravik.Contract.Configuration.AutoProfiler;

namespace cyravik.AutoProfiler.Configurator
{
    public partial class ctlXmlParser : UserControl
    {
        bool _isLoading = false;
        bool _settingsLoaded = false;
        frmAutoProfiler _apForm = null;
        XmlParserSettings _settings = null;

        public ctlXmlParser(frmAutoProfiler apForm, XmlParserSettings settings)
        {
            InitializeComponent();
            _apForm = apForm;
            _settings = clsHelper.CloneWithServiceStackText(settings);

            // Null settings are replaced by a new instance, so GetSettings never returns null.
            if (_settings == null)
            {
                _settings = new XmlParserSettings();
            }
        }

        private void ctlXmlParser_Load(object sender, EventArgs e)
        {
            _isLoading = true;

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

        private void btnXsltForClickProfiler_Click(object sender, EventArgs e)
        {
            // An empty editor is overwritten without asking. Otherwise, Cancel keeps the current
            // text.
            if (!string.IsNullOrEmpty(txtXsltPreparation.Text))
            {
                string msg = Properties.Resources.Msg_ctlXmlParser_OverwriteExistingXslt;
                DialogResult result = MessageBox.Show(msg, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (result == DialogResult.Cancel)
                {
                    return;
                }
            }

            // Assigning Text raises the editor's TextChanged. Because loading is finished by then,
            // the form is told a setting changed.
            txtXsltPreparation.Text = clsHelper.GetEmbeddedTextResource("ClickProfilerToXmlContentParser.xslt");
        }

        public XmlParserSettings GetSettings()
        {
            // Before Load, the editor is empty, so the stored XsltPreparation is returned
            // unchanged.
            if (_settingsLoaded)
            {
                _settings.XsltPreparation = txtXsltPreparation.Text;
            }
            return _settings;
        }
    }
}
