/*
 * Edits the two WordParserSettings flags for one frmAutoProfiler. The constructor keeps the
 * settings it is given, or new default settings when they are null. Load copies the flags into the
 * checkboxes while _isLoading suppresses change reports. After that, each checkbox change is
 * passed to the form's AutoProfiler_SettingChanged. GetSettings copies the checkbox states back
 * into _settings only after Load has run.
 */
using System;

using cyravik.AutoProfiler.Logic;
using cyravik.Contract.Configuration.AutoProfiler;

using System.Windows.Forms;

namespace cyravik.AutoProfiler.Configurator
{
    public partial class ctlWordParser : UserControl
    {
        bool _isLoading = false;
        bool _settingsLoaded = false;
        frmAutoProfiler _apForm = null;
        WordParserSettings _settings = null;

        public ctlWordParser(frmAutoProfiler apForm, WordParserSettings settings)
        {
            InitializeComponent();
            _apForm = apForm;
            _settings = clsHelper.CloneWithServiceStackText(settings);

            // Null settings are replaced by a new instance, so GetSettings never returns null.
            if (_settings == null)
            {
                _settings = new WordParserSettings();
            }
        }

        private void ctlPdfParser_Load(object sender, EventArgs e)
        {
            // Setting Checked below raises CheckedChanged. This flag keeps that from being
            // reported as a user edit.
            _isLoading = true;

            chkExtractFulltext.Checked = _settings.ExtractFulltext;
            chkExtractMetadata.Checked = _settings.ExtractMetadata;

            _isLoading = false;
            _settingsLoaded = true;
        }

        private void TextChanged(object sender, EventArgs e)
        {
            if (_isLoading) return;
            _apForm.AutoProfiler_SettingChanged(sender, e);
        }

        public WordParserSettings GetSettings()
        {
            // Before Load, the checkboxes have not been filled, so the stored settings are
            // returned unchanged.
            if (_settingsLoaded)
            {
                _settings.ExtractFulltext = chkExtractFulltext.Checked;
                _settings.ExtractMetadata = chkExtractMetadata.Checked;
            }
            return _settings;
        }
    }
}
