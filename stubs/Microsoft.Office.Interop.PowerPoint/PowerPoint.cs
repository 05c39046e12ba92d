// Stand-in for Microsoft.Office.Interop.PowerPoint: a plain in-memory PowerPoint (application,
// presentations) with the members the add-in 047 calls, so that its code runs without PowerPoint.
// A presentation's content is kept as bytes and written as they are by Save/SaveAs.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSaveAsFileType { ppSaveAsPresentation = 1, ppSaveAsOpenXMLPresentation = 24 }

    public interface _Application
    {
        Presentation ActivePresentation { get; }
    }

    public class ApplicationClass : _Application
    {
        public ApplicationClass() { Presentations = new Presentations(); }
        public Presentations Presentations { get; }
        public Presentation ActivePresentation { get { return Presentations.Active; } }
    }

    public class Presentations
    {
        private readonly List<Presentation> _list = new List<Presentation>();
        internal Presentation Active;

        /// <summary>A new, never saved presentation: "Presentation1", ...</summary>
        public Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            var p = new Presentation(null, "Presentation" + (_list.Count + 1), new byte[0]);
            _list.Add(p);
            return Active = p;
        }

        public Presentation Open(string FileName)
        {
            var path = Path.GetFullPath(FileName);
            var p = new Presentation(path, Path.GetFileName(path), File.ReadAllBytes(path));
            _list.Add(p);
            return Active = p;
        }
    }

    public class Presentation
    {
        private string _path;

        internal Presentation(string path, string name, byte[] content)
        {
            _path = path;
            Name = name;
            Content = content;
        }

        public byte[] Content { get; set; }
        public string Name { get; private set; }
        public string FullName { get { return _path ?? Name; } }

        public void Save()
        {
            if (_path == null) throw new InvalidOperationException("PowerPoint stand-in: a new presentation needs SaveAs.");
            File.WriteAllBytes(_path, Content);
        }

        public void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsOpenXMLPresentation, MsoTriState EmbedTrueTypeFonts = MsoTriState.msoTriStateMixed)
        {
            _path = Path.GetFullPath(FileName);
            Name = Path.GetFileName(_path);
            File.WriteAllBytes(_path, Content);
        }
    }
}
