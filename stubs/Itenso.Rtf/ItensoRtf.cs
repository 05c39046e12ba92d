// Stand-in for Itenso.Rtf: the parser keeps the RTF text of the root group, the interpreter turns it into a
// document, and RtfHtmlConverter hands the conversion to RtfPipe (embedded pictures come out as data URIs).
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Itenso.Rtf.Converter.Image;
using Itenso.Rtf.Interpreter;
using Itenso.Rtf.Parser;
using Itenso.Rtf.Support;

namespace Itenso.Rtf
{
    public interface IRtfElement
    {
    }

    /// <summary>The root group of a parsed RTF text.</summary>
    public interface IRtfGroup : IRtfElement
    {
        string Text { get; }
    }

    public interface IRtfDocument
    {
        string RtfText { get; }
    }

    public interface IRtfParserListener
    {
    }

    public interface IRtfInterpreterListener
    {
    }

    public interface IRtfSource
    {
        TextReader Reader { get; }
    }
}

namespace Itenso.Rtf.Support
{
    public class RtfSource : IRtfSource
    {
        public RtfSource(Stream stream)
        {
            Reader = new StreamReader(stream, Encoding.UTF8);
        }

        public RtfSource(string rtf)
        {
            Reader = new StringReader(rtf ?? "");
        }

        public TextReader Reader { get; }
    }

    public static class RtfInterpreterTool
    {
        public static IRtfDocument BuildDoc(IRtfGroup rtfDocument, RtfInterpreterSettings settings, params IRtfInterpreterListener[] listeners)
        {
            if (rtfDocument == null) throw new ArgumentNullException(nameof(rtfDocument));
            return new RtfDocument(rtfDocument.Text);
        }

        private class RtfDocument : IRtfDocument
        {
            public RtfDocument(string text) { RtfText = text; }
            public string RtfText { get; }
        }
    }
}

namespace Itenso.Rtf.Parser
{
    public class RtfParserListenerStructureBuilder : IRtfParserListener
    {
        /// <summary>The root group, or null when the text is no RTF group.</summary>
        public IRtfGroup StructureRoot { get; internal set; }
    }

    internal class RtfGroup : IRtfGroup
    {
        public RtfGroup(string text) { Text = text; }
        public string Text { get; }
    }

    public class RtfParser
    {
        private readonly IRtfParserListener[] _listeners;

        public RtfParser(params IRtfParserListener[] listeners)
        {
            _listeners = listeners ?? new IRtfParserListener[0];
        }

        public bool IgnoreContentAfterRootGroup { get; set; }

        /// <summary>Reads the root group "{\rtf … }" (braces balanced, escaped braces skipped).</summary>
        public void Parse(IRtfSource source)
        {
            var text = source.Reader.ReadToEnd();
            var start = text.IndexOf('{');
            IRtfGroup root = null;
            if (start >= 0 && text.Substring(start).StartsWith("{\\rtf", StringComparison.Ordinal))
            {
                var depth = 0;
                var end = -1;
                for (var i = start; i < text.Length; i++)
                {
                    var c = text[i];
                    if (c == '\\') { i++; continue; }
                    if (c == '{') depth++;
                    else if (c == '}')
                    {
                        depth--;
                        if (depth == 0) { end = i; break; }
                    }
                }
                if (end < 0)
                    throw new RtfException("Unbalanced RTF groups");
                if (!IgnoreContentAfterRootGroup && text.Substring(end + 1).Trim().Length > 0)
                    throw new RtfException("Content after the root group");
                root = new RtfGroup(text.Substring(start, end - start + 1));
            }
            foreach (var listener in _listeners)
            {
                if (listener is RtfParserListenerStructureBuilder builder)
                    builder.StructureRoot = root;
            }
        }
    }

    public class RtfException : Exception
    {
        public RtfException(string message) : base(message) { }
    }
}

namespace Itenso.Rtf.Interpreter
{
    public class RtfInterpreterSettings
    {
        public bool IgnoreDuplicatedFonts { get; set; }
        public bool IgnoreUnknownFonts { get; set; }
    }

    public class RtfInterpreterListenerFileLogger : IRtfInterpreterListener
    {
        public RtfInterpreterListenerFileLogger(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }
}

namespace Itenso.Rtf.Converter.Image
{
    public class RtfVisualImageAdapter
    {
        public RtfVisualImageAdapter(ImageFormat imageFormat) { TargetFormat = imageFormat; }
        public ImageFormat TargetFormat { get; }
    }

    public class RtfImageConvertSettings
    {
        public RtfImageConvertSettings(RtfVisualImageAdapter imageAdapter) { ImageAdapter = imageAdapter; }
        public RtfVisualImageAdapter ImageAdapter { get; }
        public bool ScaleImage { get; set; }
        public string ImagesPath { get; set; }
    }

    public class RtfImageConverter : IRtfInterpreterListener
    {
        public RtfImageConverter(RtfImageConvertSettings settings) { Settings = settings; }
        public RtfImageConvertSettings Settings { get; }
    }
}

namespace Itenso.Rtf.Converter.Html
{
    [Flags]
    public enum RtfHtmlConvertScope
    {
        None = 0x00000000,
        Document = 0x00000001,
        Html = 0x00000010,
        Head = 0x00000100,
        Body = 0x00001000,
        Content = 0x00010000,
        All = Document | Html | Head | Body | Content,
    }

    public class RtfHtmlConvertSettings
    {
        public RtfHtmlConvertScope ConvertScope { get; set; } = RtfHtmlConvertScope.All;
        public string Title { get; set; }
    }

    public class RtfHtmlConverter
    {
        private readonly IRtfDocument _document;
        private readonly RtfHtmlConvertSettings _settings;

        public RtfHtmlConverter(IRtfDocument rtfDocument, RtfHtmlConvertSettings settings)
        {
            _document = rtfDocument;
            _settings = settings ?? new RtfHtmlConvertSettings();
        }

        /// <summary>HTML of the document; with the Content scope only the body markup, else a whole page.</summary>
        public string Convert()
        {
            var content = RtfPipe.Rtf.ToHtml(_document.RtfText);
            if (_settings.ConvertScope == RtfHtmlConvertScope.Content)
                return content;
            return "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + System.Net.WebUtility.HtmlEncode(_settings.Title ?? "")
                   + "</title></head><body>" + content + "</body></html>";
        }
    }
}
