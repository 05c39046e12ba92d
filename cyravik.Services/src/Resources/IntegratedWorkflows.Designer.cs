namespace cyravik.Services.Resources {
    using System;

    /// <summary>
    ///   A strongly-typed resource class for the texts of the built-in workflows (names,
    ///   descriptions and the "$$" tokens of their templates).
    /// </summary>
    internal class IntegratedWorkflows {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal IntegratedWorkflows() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("cyravik.Services.Resources.IntegratedWorkflows", typeof(IntegratedWorkflows).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}
