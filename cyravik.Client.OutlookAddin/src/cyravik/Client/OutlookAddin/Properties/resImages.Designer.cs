namespace cyravik.Client.OutlookAddin.Properties
{
    /// <summary>
    /// A strongly-typed resource class for looking up the embedded images.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class resImages
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal resImages()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("cyravik.Client.OutlookAddin.Properties.resImages", typeof(resImages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap icon_import_16
        {
            get
            {
                object obj = ResourceManager.GetObject("icon_import_16", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap icon_import_28
        {
            get
            {
                object obj = ResourceManager.GetObject("icon_import_28", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap icon_inbox1_16
        {
            get
            {
                object obj = ResourceManager.GetObject("icon_inbox1_16", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap icon_inbox1_28
        {
            get
            {
                object obj = ResourceManager.GetObject("icon_inbox1_28", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap logo_cyravik_16
        {
            get
            {
                object obj = ResourceManager.GetObject("logo_cyravik_16", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }

        internal static System.Drawing.Bitmap logo_cyravik_32
        {
            get
            {
                object obj = ResourceManager.GetObject("logo_cyravik_32", resourceCulture);
                return (System.Drawing.Bitmap)obj;
            }
        }
    }
}
