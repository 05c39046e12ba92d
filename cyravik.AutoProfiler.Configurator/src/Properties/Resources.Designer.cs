namespace cyravik.AutoProfiler.Configurator.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("cyravik.AutoProfiler.Configurator.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die 0 (none) ähnelt.
        /// </summary>
        internal static string ctlMailParser_MailSecurity_None {
            get {
                return ResourceManager.GetString("ctlMailParser.MailSecurity.None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die 1 (auto) ähnelt.
        /// </summary>
        internal static string ctlMailParser_MailSecurity_Auto {
            get {
                return ResourceManager.GetString("ctlMailParser.MailSecurity.Auto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die 2 (Tls12) ähnelt.
        /// </summary>
        internal static string ctlMailParser_MailSecurity_Tls12 {
            get {
                return ResourceManager.GetString("ctlMailParser.MailSecurity.Tls12", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Not selected ähnelt.
        /// </summary>
        internal static string ctlMailParser_MailSecurity_NotSelected {
            get {
                return ResourceManager.GetString("ctlMailParser.MailSecurity.NotSelected", resourceCulture);
            }
        }
    
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die AutoProfiler {1}{2} ({0}) ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_Title {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The folder does not exist. Create it? ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_CreateFolder {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_CreateFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error creating folder {0} ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_ErrorCreatingFolder {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_ErrorCreatingFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error opening folder {0} ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_ErrorOpeningFolder {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_ErrorOpeningFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error opening script file: {0} ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_ErrorOpeningScriptFile {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_ErrorOpeningScriptFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error saving script file: {0} ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_ErrorSavingScriptFile {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_ErrorSavingScriptFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New data lookup {0} {1} ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_NewDataLookupTitle {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_NewDataLookupTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New import template {0} {1} ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_NewImportTemplate {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_NewImportTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New script {0} {1} ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_NewScript {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_NewScript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Python script (*.py)|*.py ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_OpenPythonScriptFilter {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_OpenPythonScriptFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save Python script ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_SavePythonScriptTitle {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_SavePythonScriptTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ^.*(invoice|Invoice|INVOICE).*\.(pdf|PDF)$ ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_StandardInvoiceFileRegex {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_StandardInvoiceFileRegex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The text is not well-formed XML. ähnelt.
        /// </summary>
        internal static string Msg_frmAutoProfiler_XmlConformityError {
            get {
                return ResourceManager.GetString("Msg_frmAutoProfiler_XmlConformityError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Overwrite the existing XSLT? ähnelt.
        /// </summary>
        internal static string Msg_ctlXmlParser_OverwriteExistingXslt {
            get {
                return ResourceManager.GetString("Msg_ctlXmlParser_OverwriteExistingXslt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Page ähnelt.
        /// </summary>
        internal static string Page {
            get {
                return ResourceManager.GetString("Page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap folder_open_icon_16 {
            get {
                object obj = ResourceManager.GetObject("folder_open_icon_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
