namespace cyravik.Services.Helper
{
    /// <summary>
    /// Plain text of an RTF document: RTF is turned into HTML (RtfPipe), whose text HtmlHelper
    /// extracts.
    /// </summary>
    internal static class RichTextStripper
    {
        internal static string StripRichTextFormat(string rtf)
        {
            if (string.IsNullOrEmpty(rtf))
                return rtf;
            return new HtmlHelper().GetPlainTextFromHtml(RtfPipe.Rtf.ToHtml(rtf));
        }
    }
}
