/*
 * Reads the document properties of an Office file through a COM component and returns them as a
 * dictionary keyed by upper-case names. Summary fields are stored first under fixed keys, then
 * each custom property of known type under its upper-cased name, so a custom property named
 * "Title" replaces the summary title. The COM object is created before the try block, so a failure
 * to create it reaches the caller. Any failure after that stops the reading and returns what was
 * collected so far.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace cyravik.Client.Viewer
{
    public class clsOfficeMetadataExtractor
    {
        public static Dictionary<string, string> GetOfficeDocumentMetadata(string officeDocFile)
        {
            Dictionary<string, string> metadata = new Dictionary<string, string>();

            // The component is found by a fixed CLSID; if it cannot be created, the CreateInstance
            // call below throws outside the try.
            Type officeProcType = Marshal.GetTypeFromCLSID(new Guid("58968145-CF05-4341-995F-2EE093F6ABA3"));

            DSOFile.OleDocumentProperties oleDocProperties = (DSOFile.OleDocumentProperties)Activator.CreateInstance(officeProcType);

            try
            {
                oleDocProperties.Open(officeDocFile, true, DSOFile.dsoFileOpenOptions.dsoOptionDefault);

                if (!string.IsNullOrEmpty(oleDocProperties.SummaryProperties.Title))
                    metadata["TITLE"] = oleDocProperties.SummaryProperties.Title;

                if (!string.IsNullOrEmpty(oleDocProperties.SummaryProperties.Subject))
                    metadata["SUBJECT"] = oleDocProperties.SummaryProperties.Subject;

                if (!string.IsNullOrEmpty(oleDocProperties.SummaryProperties.Author))
                    metadata["AUTHOR"] = oleDocProperties.SummaryProperties.Author;

                if (!string.IsNullOrEmpty(oleDocProperties.SummaryProperties.Category))
                    metadata["CATEGORY"] = oleDocProperties.SummaryProperties.Category;

                if (!string.IsNullOrEmpty(oleDocProperties.SummaryProperties.Comments))
                    metadata["COMMENTS"] = oleDocProperties.SummaryProperties.Comments;

                if (!string.IsNullOrEmpty(oleDocProperties.SummaryProperties.Company))
                    metadata["COMPANY"] = oleDocProperties.SummaryProperties.Company;

                // ToString gives culture-dependent text, so the date format follows the current
                // culture.
                if (oleDocProperties.SummaryProperties.DateCreated != null)
                    metadata["DATECREATED"] = oleDocProperties.SummaryProperties.DateCreated.ToString();

                if (oleDocProperties.SummaryProperties.DateLastSaved != null)
                    metadata["DATELASTSAVED"] = oleDocProperties.SummaryProperties.DateLastSaved.ToString();

                if (!string.IsNullOrEmpty(oleDocProperties.SummaryProperties.Keywords))
                    metadata["KEYWORDS"] = oleDocProperties.SummaryProperties.Keywords;

                foreach (DSOFile.CustomProperty prop in oleDocProperties.CustomProperties)
                {
                    if (prop.Type != DSOFile.PropertyType.dsoPropTypeUnknown)
                    {
                        // The indexer is used rather than Add, so a duplicate upper-cased name
                        // overwrites the earlier value instead of throwing.
                        metadata[prop.Name.ToUpper()] = prop.Value.ToString();
                    }
                }
            }
            catch
            {

            }
            finally
            {
                // Close(false) comes before FinalReleaseComObject because the object can no longer
                // be called once it has been released.
                if (oleDocProperties != null)
                    oleDocProperties.Close(false);

                Marshal.FinalReleaseComObject(oleDocProperties);
            }

            return metadata;
        }
    }
}
