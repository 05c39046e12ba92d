/*
 * Sanitizes HTML with the Ganss.Xss HtmlSanitizer, using either a fixed default allow list or tag
 * and attribute lists given by the caller. Both configurations start from cleared sets, so nothing
 * the library allows by default survives unless it is named here. Both also allow only the http,
 * https and mailto schemes, no data- attributes and no CSS properties.
 */
using System;
using System.Collections.Generic;
using Ganss.Xss;

namespace cyravik.Services.Helper
{
    public static class HtmlSanitizerHelper
    {
        /// <summary>
        /// Built on first use and reused by every later call of the single-argument overload;
        /// Lazy's default mode runs the factory once even when the first calls run at the same
        /// time.
        /// </summary>
        private static readonly Lazy<HtmlSanitizer> _defaultSanitizer = new Lazy<HtmlSanitizer>(CreateDefaultSanitizer);

        public static string SanitizeHtml(this string html)
        {
            // Null and empty input are returned unchanged rather than passed to the sanitizer.
            if (string.IsNullOrEmpty(html)) return html;
            return _defaultSanitizer.Value.Sanitize(html);
        }

        public static string SanitizeHtml(this string html, IEnumerable<string> whitelistedTags, IEnumerable<string> whitelistedAttributes)
        {
            if (string.IsNullOrEmpty(html)) return html;

            // A fresh sanitizer is built from the given lists on every call; nothing is cached.
            var sanitizer = CreateCustomSanitizer(whitelistedTags, whitelistedAttributes);
            return sanitizer.Sanitize(html);
        }

        private static HtmlSanitizer CreateDefaultSanitizer()
        {
            var sanitizer = new HtmlSanitizer();
            
            sanitizer.AllowedTags.Clear();
            sanitizer.AllowedTags.UnionWith(new[] {
                "b", "strong", "i", "em", "u", "s", "strike", "del", "ins",
                "br", "p", "span", "div", "small", "sub", "sup", "tt",
                "h1", "h2", "h3", "h4", "h5", "h6",
                "ul", "ol", "li", "dl", "dt", "dd",
                "blockquote", "pre", "code", "q", "cite",
                "a", "img",
                "table", "thead", "tbody", "tfoot", "tr", "th", "td", "caption", "col", "colgroup",
                "hr", "address", "abbr", "acronym",
                "article", "section", "nav", "aside", "header", "footer", "figure", "figcaption",
                "main", "details", "summary", "mark", "time"
            });

            sanitizer.AllowedAttributes.Clear();
            sanitizer.AllowedAttributes.UnionWith(new[] {
                "href", "src", "alt", "title", "class", "id", "name",
                "width", "height", "border", "colspan", "rowspan", "cellpadding", "cellspacing",
                "align", "valign", "start", "type",
                "target", "rel", "download", "datetime", "cite"
            });

            sanitizer.AllowedSchemes.Clear();
            sanitizer.AllowedSchemes.UnionWith(new[] { "http", "https", "mailto" });

            sanitizer.AllowDataAttributes = false;
            sanitizer.AllowedCssProperties.Clear();

            return sanitizer;
        }

        private static HtmlSanitizer CreateCustomSanitizer(IEnumerable<string> whitelistedTags, IEnumerable<string> whitelistedAttributes)
        {
            var sanitizer = new HtmlSanitizer();

            sanitizer.AllowedTags.Clear();
            // A null list leaves the set empty, so no tag is allowed; a null attribute list below
            // likewise allows no attribute.
            if (whitelistedTags != null)
            {
                sanitizer.AllowedTags.UnionWith(whitelistedTags);
            }

            sanitizer.AllowedAttributes.Clear();
            if (whitelistedAttributes != null)
            {
                sanitizer.AllowedAttributes.UnionWith(whitelistedAttributes);
            }

            sanitizer.AllowedSchemes.Clear();
            sanitizer.AllowedSchemes.UnionWith(new[] { "http", "https", "mailto" });

            sanitizer.AllowDataAttributes = false;
            sanitizer.AllowedCssProperties.Clear();

            return sanitizer;
        }
    }
}
