using System.Collections.Generic;

namespace cyravik.Contract.Common
{
	/// <summary>
	/// Whitelists for different HTML renderer types.
	/// These lists define which HTML tags and attributes are allowed for each renderer type.
	/// </summary>
	public static class HtmlRenderingWhitelists
	{
		/// <summary>
		/// Renderer type constants
		/// </summary>
		public const string HTML_DEFAULT = "htmlDefault";
		/// <summary>
		/// The switch in GetSecurityDocumentation matches these strings exactly and is
		/// case-sensitive.
		/// </summary>
		public const string HTML_EXTENDED = "htmlExtended";
		public const string HTML_UNFILTERED = "htmlUnfiltered";

		/// <summary>
		/// Attributes that are considered safe and allowed in html and htmlExtended.
		/// These are structural and formatting attributes only.
		/// </summary>
		public static readonly HashSet<string> HtmlDefaultAllowedAttributes = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
		{
			// Layout and formatting
			"align", "valign", "dir", "alink", "vlink", "bgcolor", "color",
			"border", "cellpadding", "cellspacing", "height", "width",
			"hspace", "vspace", "cols", "colspan", "rows", "rowspan",
			"summary", "value", "coords", "shape", "ismap", "usemap",
			"nohref", "marginheight", "marginwidth", "noresize", "scrolling",
			"face", "nowrap", "noshade",
			// General safe attributes
			"class", "lang", "title", "tabindex", "ref", "rel", "rev",
			"multiple", "span", "style"
		};

		/// <summary>
		/// HTML elements that are considered safe - structural and formatting elements only.
		/// Used by htmlDefault and htmlExtended renderers.
		/// </summary>
		public static readonly HashSet<string> HtmlDefaultAllowedElements = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
		{
			// Structure and layout
			"div", "span", "p", "blockquote", "pre", "code", "br", "hr",
			// Text formatting
			"b", "strong", "i", "em", "u", "s", "del", "ins",
			"sub", "sup", "mark", "small", "big", "tt", "font",
			// Headings
			"h1", "h2", "h3", "h4", "h5", "h6",
			// Lists
			"ul", "ol", "li", "dl", "dt", "dd",
			// Tables
			"table", "thead", "tbody", "tfoot", "tr", "th", "td",
			"caption", "col", "colgroup",
			// Other safe elements
			"abbr", "address", "article", "aside", "cite", "details",
			"figcaption", "figure", "footer", "header", "main", "nav",
			"section", "summary", "time", "q"
		};

		/// <summary>
		/// Additional attributes allowed in htmlExtended (on top of htmlDefault attributes).
		/// Includes link, image and form attributes.
		/// </summary>
		public static readonly HashSet<string> HtmlExtendedAdditionalAttributes = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
		{
			// Links and media
			"href", "target", "src", "alt",
			// Forms
			"action", "method", "name", "type", "placeholder",
			"checked", "disabled", "readonly", "required",
			"maxlength", "min", "max", "step"
		};

		/// <summary>
		/// Additional HTML elements allowed in htmlExtended (on top of htmlDefault elements).
		/// Includes links, images and simple forms.
		/// </summary>
		public static readonly HashSet<string> HtmlExtendedAdditionalElements = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
		{
			// Links and media
			"a", "img",
			// Forms
			"form", "input", "textarea", "select", "option", "label",
			"button", "fieldset", "legend"
		};

		/// <summary>
		/// Gets the complete list of allowed attributes for htmlExtended renderer.
		/// Combines htmlDefault attributes with additional htmlExtended attributes.
		/// </summary>
		public static HashSet<string> GetHtmlExtendedAllowedAttributes()
		{
			// The comparer is passed again because the copy constructor would otherwise use the
			// default case-sensitive comparer. Each call returns a new set, so adding to it leaves
			// the static sets unchanged.
			var extendedAttributes = new HashSet<string>(HtmlDefaultAllowedAttributes, System.StringComparer.OrdinalIgnoreCase);
			// A name found in both lists is kept only once.
			extendedAttributes.UnionWith(HtmlExtendedAdditionalAttributes);
			return extendedAttributes;
		}

		/// <summary>
		/// Gets the complete list of allowed elements for htmlExtended renderer.
		/// Combines htmlDefault elements with additional htmlExtended elements.
		/// </summary>
		public static HashSet<string> GetHtmlExtendedAllowedElements()
		{
			// The comparer is passed again to keep case-insensitive matching, for example "DIV"
			// matches "div". Each call builds a new set.
			var extendedElements = new HashSet<string>(HtmlDefaultAllowedElements, System.StringComparer.OrdinalIgnoreCase);
			extendedElements.UnionWith(HtmlExtendedAdditionalElements);
			return extendedElements;
		}

		/// <summary>
		/// Gets information about what each renderer type allows and blocks.
		/// </summary>
		public static string GetSecurityDocumentation(string rendererType)
		{
			// The match is exact and case-sensitive. A null value or different casing, such as
			// "HTMLDEFAULT", falls through to default.
			switch (rendererType)
			{
				case HTML_DEFAULT:
					// The returned text uses CRLF line breaks.
					return "htmlDefault: Safe HTML for content display only.\r\n" +
						"Allows: Structural elements, text formatting, lists, tables.\r\n" +
						"Blocks: All interactive elements (links, forms, buttons), scripts, event handlers.\r\n" +
						"Use for: User-generated content, descriptions, formatted text.";

				case HTML_EXTENDED:
					return "htmlExtended: Extended HTML with limited interactivity.\r\n" +
						"Allows: Everything from htmlDefault + links (<a>), images (<img>), forms.\r\n" +
						"Blocks: Scripts, event handlers, iframes, objects, embeds.\r\n" +
						"Use for: Trusted content that needs links or images.";

				case HTML_UNFILTERED:
					return "htmlUnfiltered: RAW HTML - NO SANITIZATION!\r\n" +
						"Allows: EVERYTHING including <script> tags and event handlers (onclick, onerror, etc.)\r\n" +
						"\u26A0\uFE0F EXTREME SECURITY RISK - XSS vulnerability if content is not absolutely trusted!\r\n" +
						"Use for: Administrative templates, system-created content ONLY.\r\n" +
						"NEVER use for user-provided content!";

				// An unrecognised type returns this text instead of throwing.
				default:
					return "Unknown renderer type.";
			}
		}
	}
}
