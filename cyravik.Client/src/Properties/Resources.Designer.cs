namespace cyravik.Client.Properties
{
    /// <summary>
    /// Strongly typed access to the client's texts (Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("cyravik.Client.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to Files of type {0} may contain harmful content. Do you really want to edit this file?
        /// </summary>
        internal static string EditFile
        {
            get { return ResourceManager.GetString("EditFile", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Editing files of type {0} is forbidden.
        /// </summary>
        internal static string EditFileForbidden
        {
            get { return ResourceManager.GetString("EditFileForbidden", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inbox
        /// </summary>
        internal static string InboxFolder
        {
            get { return ResourceManager.GetString("InboxFolder", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inboxes
        /// </summary>
        internal static string InboxRootNode
        {
            get { return ResourceManager.GetString("InboxRootNode", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No program for editing this file is registered. Do you want to choose a program to open it with?
        /// </summary>
        internal static string NoEditingPossible
        {
            get { return ResourceManager.GetString("NoEditingPossible", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Files of type {0} may contain harmful content. Do you really want to open this file?
        /// </summary>
        internal static string OpenFile
        {
            get { return ResourceManager.GetString("OpenFile", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Opening files of type {0} is forbidden.
        /// </summary>
        internal static string OpenFileForbidden
        {
            get { return ResourceManager.GetString("OpenFileForbidden", resourceCulture); }
        }
    }
}
