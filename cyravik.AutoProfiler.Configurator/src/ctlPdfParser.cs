/*
 * Edits a private copy of PDF parser settings through three checkboxes and an XML-highlighted XSLT
 * editor. The constructor clones the passed settings, Load copies them into the controls, each
 * user edit is forwarded to the owning form's setting-changed handler, and GetSettings writes the
 * control values back into the copy.
 */
using System;
using System.Windows.Forms;
using cyravik.AutoProfiler.Logic;
using cyravik.Contract.Configuration.AutoProfiler;

namespace cyravik.AutoProfiler.Configurator
{
    public partial class ctlPdfParser : UserControl
    {
        /// <summary>
        /// Raised during Load so the control updates made there are not reported to the owning form
        /// as user edits.
        /// </summary>
        private bool _isLoading = false;
        /// <summary>
        /// Until Load runs, the controls hold only their defaults, so GetSettings returns the copy
        /// unchanged.
        /// </summary>
        private bool _settingsLoaded = false;
        private frmAutoProfiler _apForm = null;
        PdfParserSettings _settings = null;

        public ctlPdfParser(frmAutoProfiler apForm, PdfParserSettings settings)
        {
            InitializeComponent();
            _apForm = apForm;

            // A null clone falls back to default settings.
            _settings = clsHelper.CloneWithServiceStackText(settings);
            if (_settings == null)
            {
                _settings = new PdfParserSettings();
            }
        }

        #region Events
        private void ctlPdfParser_Load(object sender, EventArgs e)
        {
            _isLoading = true;

            chkRunOcr.Checked = _settings.RunOcr;

            // A null MarkDocAsPdfA shows unchecked, and GetSettings later stores false instead of
            // null.
            chkMarkAsPdfA.Checked = _settings.MarkDocAsPdfA.HasValue ? _settings.MarkDocAsPdfA.Value : false;

            chkRenderPdfPageToImage.Checked = _settings.RenderPdfPagesToImage;

            txtXsltPreparation.SetHighlighting("XML");
            txtXsltPreparation.Text = _settings.XsltPreparation;

            _isLoading = false;

            _settingsLoaded = true;
        }

        private void TextChanged(object sender, EventArgs e)
        {
            if (_isLoading)
                return;

            _apForm.AutoProfiler_SettingChanged(sender, e);
        }
        #endregion

        public PdfParserSettings GetSettings()
        {
            if (_settingsLoaded)
            {
                _settings.RunOcr                = chkRunOcr.Checked;

                _settings.MarkDocAsPdfA = chkMarkAsPdfA.Checked;

                _settings.RenderPdfPagesToImage = chkRenderPdfPageToImage.Checked;
  
                _settings.XsltPreparation = txtXsltPreparation.Text;

            }

            return _settings;
        }
    }
}
