/*
 * Turns RTF or HTML into plain text, and prepares HTML fragments for output by sanitizing them,
 * inlining some images and rewriting links. GetSanitizedHtmlWithoutLastParagraph sanitizes first,
 * then EmbedImageNodes walks the tree, then top-level paragraphs are cleaned and pruned; only
 * links and images on a whitelisted host keep their target. The instance field _firstImageUrl is
 * shared: EmbedImageNodes and ConvertTo set it from the first img src they meet and nothing here
 * clears it, so one instance keeps reporting that first image across calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using ServiceStack;

namespace cyravik.Services.Helper
{
	public class HtmlHelper
	{
		/// <summary>
		/// Compared against the last two labels of a host, so any subdomain of a listed domain also
		/// matches.
		/// </summary>
		private static readonly string[] _whitelistedUrls = new string[] {
			"cyravik.de"
		};
		private static readonly string[] _whitelistedProtocols = new string[] {
			"https",
			"mailto"
		};

		private string _firstImageUrl {get; set;}

		public string GetPlainTextFromRtfOrHtml(string rtfOrHtml)
		{
			if(string.IsNullOrEmpty(rtfOrHtml))
				return null;
			else if(rtfOrHtml.StartsWith("\\rtf") || rtfOrHtml.StartsWith("{"))
			{
				// Input starting with \rtf or with any opening brace is treated as RTF and goes to
				// the stripper.
				return RichTextStripper.StripRichTextFormat(rtfOrHtml);
			}
			else
			{
				return GetPlainTextFromHtml(rtfOrHtml);
			}
		}

		public string GetSanitizedHtmlWithoutLastParagraph(string html, out string firstImageUrl)
		{
			string fixedHtml = null;

			if(!string.IsNullOrEmpty(html))
			{
				var listOfAllowedTags = new List<string>() { "a", "b", "i", "strong", "u", "p", "s", "img", "ul", "li", "ol" };
				var listOfAllowedAttributes = new List<string>() { "color", "src", "href" };

				// Sanitizing runs before images are embedded, so the data URIs written by
				// EmbedImageNodes are not subject to the sanitizer's http, https and mailto scheme
				// list.
				html = HtmlSanitizerHelper.SanitizeHtml(html, listOfAllowedTags, listOfAllowedAttributes);

				HtmlDocument doc = new HtmlDocument();
				doc.LoadHtml (html);

				EmbedImageNodes(doc.DocumentNode);

				var remove = new List<int>();

				// Only direct children of the document root are handled; paragraphs nested deeper
				// are left as they are.
				var lastParagraphs = doc.DocumentNode.ChildNodes
				                        .Where(x => x.Name == "p")
				                        .ToList();

				foreach (var node in lastParagraphs)
				{
					// Indices come from the current child list; ReplaceChild below keeps the
					// position, so each index stays valid for the removal pass.
					var idx = doc.DocumentNode.ChildNodes.IndexOf(node);
					var innerText = node.InnerText;
					var hasText = !string.IsNullOrEmpty(innerText) && innerText.Trim().Length > 0;

					// A paragraph counts as empty only if it has no child nodes at all; one
					// holding just whitespace text or an empty tag is kept.
					if (node.ChildNodes.Count == 0 && !hasText)
						remove.Add(idx);
					else if(node.ChildNodes.Count > 0 && node.ChildNodes.Where(x => x.Name == "a").Count() > 0)
					{
						// The paragraph is rebuilt from its children: whitelisted links keep their
						// markup with class, target and rel set, other links are reduced to their
						// text, and every other child is copied as is.
						StringBuilder sb = new StringBuilder();

						foreach(var n in node.ChildNodes)
						{
							if(n.NodeType == HtmlNodeType.Element && n.Name == "a")
							{
								var linkValid = CheckForValidLink(n);

								if(linkValid == true)
								{
									ModifyAttribute(n, "class", "dv-newsletter-button");
									ModifyAttribute(n, "target", "_blank");
									ModifyAttribute(n, "rel", "noreferrer nofollow");
									sb.Append(n.OuterHtml);
								}
								else
								{
									sb.Append(n.InnerText);
								}
							}
							else
							{
								sb.Append(n.OuterHtml);
							}
						}

						var paragraph = "<p>" + sb.ToString() + "</p>";
						var paragraphNode = HtmlNode.CreateNode(paragraph);
						var parent = node.ParentNode;
						parent.ReplaceChild(paragraphNode, node);
					}

					// The last top-level paragraph is always removed, whatever it holds;
					// lastParagraphs still holds the original nodes, so this comparison works
					// after a replacement. For children [empty p, text, p Hi, p Bye], indices 0
					// and 3 are removed.
					if (node == lastParagraphs.Last())
						remove.Add(idx);
				}

				// Removing from the highest index down keeps the lower recorded indices pointing
				// at the same nodes; an index recorded twice is removed once.
				for(var i = doc.DocumentNode.ChildNodes.Count - 1; i >= 0; i--)
				{
					if (remove.Contains(i))
					{
						doc.DocumentNode.ChildNodes.RemoveAt(i);
					}
				}

				using (var sw = new StringWriter ())
				{
					doc.Save (sw);
					sw.Flush ();
					// Holds the src of the first image found, which EmbedImageNodes has already
					// taken out of the markup.
					firstImageUrl = _firstImageUrl;
					fixedHtml = sw.ToString().Trim();
				}
			}
			else
			{
				firstImageUrl = null;
			}

			return fixedHtml;
		}

		/// <summary>
		/// Walks the tree depth-first, descending into every node that is not an img. While no
		/// first image is recorded, the first img with a src is taken out and its src stored; later
		/// img nodes whose src is an https URL on a whitelisted host are downloaded and replaced by
		/// a base64 data URI, and any other img is left unchanged.
		/// </summary>
		public void EmbedImageNodes(HtmlNode node)
		{
			if (node != null && node.HasChildNodes)
			{
				HtmlNode removeNode = null;
				foreach (var subNode in node.ChildNodes)
				{
					if (subNode.NodeType == HtmlNodeType.Element && subNode.Name.ToLower() == "img")
					{
						if (string.IsNullOrEmpty(_firstImageUrl) && subNode.HasAttributes && subNode.Attributes.Contains("src"))
						{
							_firstImageUrl = subNode.Attributes ["src"].Value;
							removeNode = subNode;
						}
						else if(subNode.HasAttributes && subNode.Attributes.Contains("src") && IsWhitelistedImageUrl(subNode.Attributes["src"].Value))
						{
							HtmlAttribute attribute = subNode.Attributes ["src"];
							// The download and decoding run synchronously and nothing here catches
							// their exceptions, so a failed request or unreadable image data ends
							// the whole sanitizing call.
							var src = HttpUtils.GetBytesFromUrl (attribute.Value, "*/*");

							using (var ms = new MemoryStream (src))
							{
								using (var img = Image.FromStream (ms))
								{
									attribute.Value = "data:image/png;base64, " + ImageHelper.ConvertImageToBase64 (img);
									ms.Close();
								}
							}
						}
					}
					else
					{
						EmbedImageNodes(subNode);
					}
				}

				// Taken out after the loop rather than while ChildNodes is being enumerated.
				if(removeNode != null)
					node.ChildNodes.Remove(removeNode);
			}
		}

		internal static bool IsWhitelistedImageUrl(string value)
		{
			Uri uri;
			return Uri.TryCreate(value, UriKind.Absolute, out uri) && uri.Scheme.ToLower() == "https" && IsWhitelistedHost(uri);
		}

		private static bool IsWhitelistedHost(Uri uri)
		{
			var hostParts = uri.Host.Split('.');
			var uriWithoutTLD = hostParts.Length >= 2 ? hostParts[hostParts.Length - 2] : "";
			var topLevelDomain = hostParts.Length >= 1 ? hostParts[hostParts.Length - 1] : "";
			var url = (uriWithoutTLD + "." + topLevelDomain).ToLower();
			return _whitelistedUrls.Contains(url);
		}

		public bool CheckForValidLink(HtmlNode anchorNode)
		{
			var result = false;

			// A link is valid only if its href parses as an absolute URI with scheme https or
			// mailto and its host passes the whitelist; relative and http links fail.
			if(anchorNode != null && anchorNode.Name == "a" && anchorNode.HasAttributes && anchorNode.Attributes.Contains("href"))
			{
				Uri uri;
				if (!Uri.TryCreate(anchorNode.Attributes["href"].Value, UriKind.Absolute, out uri))
					return false;
				var protocol = uri.Scheme.ToLower();

				if(_whitelistedProtocols.Contains(protocol) && IsWhitelistedHost(uri))
					result = true;
			}

			return result;
		}

		public void ModifyAttribute(HtmlNode node, string className, string value)
		{
			// Sets the attribute named by the second argument, overwriting an existing value or
			// adding the attribute.
			if(node.Attributes.Contains(className))
			{
				node.Attributes[className].Value = value;
			}
			else
			{
				node.Attributes.Add(className, value);
			}
		}

		public string GetPlainTextFromHtml(string html)
		{
			// Returns null, not an empty string, for null or empty input.
			if(string.IsNullOrEmpty(html))
				return null;

			HtmlDocument doc = new HtmlDocument();
			doc.LoadHtml (html);
			using (StringWriter sw = new StringWriter ())
			{
				ConvertTo(doc.DocumentNode, sw, null);
				sw.Flush ();
				var cleanedHtml = sw.ToString();
				return cleanedHtml;
			}
		}


		private void ConvertContentTo(HtmlNode node, TextWriter outText, List<string> skipTheseTags)
		{
			foreach(HtmlNode subnode in node.ChildNodes)
			{
				ConvertTo (subnode, outText, skipTheseTags);
			}
		}

		/// <summary>
		/// Writes the visible text of a node and its descendants: comments and script or style text
		/// are skipped, text is entity-decoded, whitespace-only text is dropped, p and br emit CRLF
		/// and li emits CRLF plus a dash before their content. Example:
		/// &lt;p&gt;A&lt;/p&gt;&lt;ul&gt;&lt;li&gt;B&lt;/li&gt;&lt;/ul&gt; gives \r\nA\r\n- B.
		/// </summary>
		public void ConvertTo(HtmlNode node, TextWriter outText, List<string> skipTheseTags)
		{
			switch (node.NodeType)
			{
				case HtmlNodeType.Comment:
					// don't output comments
					break;

				case HtmlNodeType.Document:
					ConvertContentTo (node, outText, skipTheseTags);
					break;

				case HtmlNodeType.Text:
					// script and style must not be output
					string parentName = node.ParentNode.Name;
					if ((parentName == "script") || (parentName == "style"))
						return;

					// get text
					string html = ((HtmlTextNode) node).Text;

					// is it in fact a special closing node output as text?
					if (HtmlNode.IsOverlappedClosingElement (html))
						return;

					// check the text is meaningful and not a bunch of whitespaces
					if (html.Trim ().Length > 0)
					{
						// Written untrimmed, so the inner and edge spaces of meaningful text are
						// kept.
						outText.Write (HtmlEntity.DeEntitize (html));
					}
					break;

				case HtmlNodeType.Element:
					switch (node.Name)
					{
						case "img":
							// Records the first image source but writes no text for the image.
							if(string.IsNullOrEmpty(_firstImageUrl) && node.Attributes.Contains("src"))
							{
								_firstImageUrl = node.Attributes ["src"].Value;
							}
							break;
						case "p":
							// treat paragraphs as crlf
							outText.Write ("\r\n");
							break;

						case "br":
							outText.Write ("\r\n");
							break;

						case "li":
							outText.Write ("\r\n- ");
							break;
					}

					if (node.HasChildNodes)
					{
						ConvertContentTo (node, outText, skipTheseTags);
					}
					break;
			}
		}
	}
}
