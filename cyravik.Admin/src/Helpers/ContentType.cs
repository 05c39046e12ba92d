/*
 * Maps a file extension to a MIME type by a case-insensitive lookup in a fixed table, and falls
 * back to application/octet-stream for empty or unlisted extensions.
 */
using System;
using System.Collections.Generic;

namespace cyravik.Admin.Helpers
{
    /// <summary>
    /// MIME types of the files the admin service hands out.
    /// </summary>
    public static class ContentType
    {
        /// <summary>
        /// The OrdinalIgnoreCase comparer lets ".PDF" and ".pdf" find the same entry.
        /// </summary>
        private static readonly Dictionary<string, string> _contentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".pdf", "application/pdf" },
            { ".txt", "text/plain" },
            { ".log", "text/plain" },
            { ".json", "application/json" },
            { ".xml", "application/xml" },
            { ".zip", "application/zip" },
            { ".msi", "application/x-msi" },
            { ".exe", "application/octet-stream" },
            { ".crt", "application/x-x509-ca-cert" },
            { ".key", "application/octet-stream" },
            { ".htm", "text/html" },
            { ".html", "text/html" },
            { ".css", "text/css" },
            { ".js", "application/javascript" },
            { ".png", "image/png" },
            { ".jpg", "image/jpeg" },
            { ".gif", "image/gif" },
            { ".svg", "image/svg+xml" }
        };

        /// <summary>
        /// The MIME type of a file extension (with or without the dot); application/octet-stream
        /// when it is unknown.
        /// </summary>
        public static string GetContentTypeForFileExtension(string fileExtension)
        {
            // The check has to come first, because StartsWith would throw on null.
            if (string.IsNullOrEmpty(fileExtension)) return "application/octet-stream";
            // A missing dot is added, so "pdf" becomes ".pdf" and gives "application/pdf".
            if (!fileExtension.StartsWith(".")) fileExtension = "." + fileExtension;
            string contentType;
            // An extension not in the table, such as ".docx", gives application/octet-stream.
            return _contentTypes.TryGetValue(fileExtension, out contentType) ? contentType : "application/octet-stream";
        }
    }
}
