using System;

namespace dratelor.fibudoc.ServiceExtension
{
    /// <summary>
    /// Type reported to the host through UploadInformationType.
    /// </summary>
    public class FibudocUploadInformation
    {
        /// <summary>
        /// Details zum Upload
        /// </summary>
        public String Info { get; set; }
    }
}
