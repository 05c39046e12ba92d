namespace cyravik.Client.OutlookAddin.Properties
{
    /// <summary>
    /// A strongly-typed resource class for looking up localized strings.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class resStrings
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal resStrings()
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
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("cyravik.Client.OutlookAddin.Properties.resStrings", typeof(resStrings).Assembly);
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

        internal static string ErrorNoAttachmentsSelected
        {
            get
            {
                return ResourceManager.GetString("ErrorNoAttachmentsSelected", resourceCulture);
            }
        }

        internal static string ErrorNoMailsSelected
        {
            get
            {
                return ResourceManager.GetString("ErrorNoMailsSelected", resourceCulture);
            }
        }

        internal static string ErrorOnlyOneAttachmentAllowed
        {
            get
            {
                return ResourceManager.GetString("ErrorOnlyOneAttachmentAllowed", resourceCulture);
            }
        }

        internal static string ErrorOnlyOneMailAllowed
        {
            get
            {
                return ResourceManager.GetString("ErrorOnlyOneMailAllowed", resourceCulture);
            }
        }

        internal static string Explorer_Save
        {
            get
            {
                return ResourceManager.GetString("Explorer_Save", resourceCulture);
            }
        }

        internal static string Explorer_SaveAndImport
        {
            get
            {
                return ResourceManager.GetString("Explorer_SaveAndImport", resourceCulture);
            }
        }

        internal static string Inspector_SaveCopyInCyravik
        {
            get
            {
                return ResourceManager.GetString("Inspector_SaveCopyInCyravik", resourceCulture);
            }
        }

        internal static string NoSubject
        {
            get
            {
                return ResourceManager.GetString("NoSubject", resourceCulture);
            }
        }

        internal static string NoValidAttachmentFound
        {
            get
            {
                return ResourceManager.GetString("NoValidAttachmentFound", resourceCulture);
            }
        }

        internal static string QuestionFileAlreadyExists
        {
            get
            {
                return ResourceManager.GetString("QuestionFileAlreadyExists", resourceCulture);
            }
        }

        internal static string WriteLock
        {
            get
            {
                return ResourceManager.GetString("WriteLock", resourceCulture);
            }
        }
    }
}
