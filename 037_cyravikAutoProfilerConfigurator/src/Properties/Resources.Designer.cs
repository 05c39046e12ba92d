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
    }
}
