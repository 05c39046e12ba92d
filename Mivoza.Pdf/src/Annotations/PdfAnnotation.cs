/*
 * Wraps one PDF annotation dictionary and exposes its entries as typed properties, reading and
 * writing the dictionary directly for most values. Actions and the normal appearance are also
 * cached in fields. The loading constructor fills these fields from /AA, /A and /AP, and the
 * setters write changes back to the dictionary. AllocatePackage picks a subclass from /Subtype
 * when an existing dictionary is loaded. PdfAnnotationCollection then sets Page, which converts
 * the cached visual rectangle into /Rect. Flatten writes the annotation into a page content stream
 * through OrderSolution and then removes it from the page.
 */
using Mivoza.Pdf.Core.Cos;
using System;
using System.IO;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using System.Collections.Generic;

namespace Mivoza.Pdf.Annotations
{  
  public class PdfAnnotation
  {
    protected double[] doubleBuffer;
    protected PdfAnnotationType annotationType;
    PdfCosDictionary annotationDictionary;
    /// <summary>
    /// Cached actions that mirror entries of the /AA dictionary; each setter writes its field and
    /// the matching /AA key together, and LoadActions fills them when an existing dictionary is
    /// loaded.
    /// </summary>
    PdfAction mouseEnter;
    PdfAction mouseLeave;
    PdfAction mouseDown;
    PdfAction mouseUp;
    PdfAction pageOpen;
    PdfAction pageClose;
    PdfAction pageVisible;
    PdfAction pageInvisible;
    protected PdfPage page;
    PdfPopupAnnotation popup;
    /// <summary>
    /// Holds the position given before the annotation has a page; once Page is set it is converted
    /// into /Rect, and VisualRectangle then reads from /Rect instead.
    /// </summary>
    protected PdfVisualRectangle visualRectangle;
    protected PdfAnnotationAppearance appearance;
    /// <summary>
    /// Cleared when a custom normal appearance is assigned; assigning null later does not set it
    /// back.
    /// </summary>
    protected bool isStandardAppearance = true;
    protected PdfAnnotation()
    {
      doubleBuffer = new double[32];
      annotationDictionary = new PdfCosDictionaryContainer();

      // A fresh dictionary gets defaults: /F 4 sets only the Print bit (see Print), /NM gets a new
      // GUID in hyphenated form, and /Rect and the visual rectangle start as a 1 by 1 box at the
      // origin.
      annotationDictionary[PdfNames.Type] = PdfNames.Annot;
      annotationDictionary[PdfNames.F] = new PdfCosNumber(4);
      annotationDictionary[PdfNames.M] = new PdfCosString(PdfTokenConverter.FormatDate(DateTime.Now));
      annotationDictionary[PdfNames.NM] = new PdfCosString(System.Guid.NewGuid().ToString("D"));
      annotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
      visualRectangle = new Graphics.PdfVisualRectangle(0.0d, 0.0d, 1.0d, 1.0d);
      annotationType = PdfAnnotationType.Unknown;
      // Goes through the CreationDate setter, which writes /CreationDate as a formatted date
      // string.
      CreationDate = DateTime.Now;
    }

    internal PdfAnnotation(PdfCosDictionary cosDictionary)
    {
      // The existing dictionary is taken as is, with no defaults added; appearance is read before
      // actions, and either may leave its fields null when the entries are absent.
      annotationDictionary = cosDictionary;
      annotationType = PdfAnnotationType.Unknown;
      doubleBuffer = new double[32];
      LoadAppearance();
      LoadActions();
    }

    public PdfAnnotationType Type
    {
      get
      {
        return annotationType;
      }
    }

    internal PdfCosDictionary AnnotationDictionary { get { return annotationDictionary; } set { annotationDictionary = value; } }

    public PdfCosDictionary CosDictionary
    {
      get
      {
        return annotationDictionary;
      }
    }

    public PdfAction MouseEnter
    {
      get
      {
        return mouseEnter;
      }

      set
      {
        mouseEnter = value;
        // Setting null removes the key from /AA through SetAdditionalAction; the other action
        // setters below work the same way with their own keys.
        SetAdditionalAction("/E", mouseEnter);
      }
    }

    public PdfAction MouseLeave
    {
      get
      {
        return mouseLeave;
      }

      set
      {
        mouseLeave = value;
        SetAdditionalAction("/X", mouseLeave);
      }
    }

    public PdfAction MouseDown
    {
      get
      {
        return mouseDown;
      }

      set
      {
        mouseDown = value;
        SetAdditionalAction("/D", mouseDown);
      }
    }

    public PdfAction MouseUp
    {
      get
      {
        return mouseUp;
      }

      set
      {
        mouseUp = value;
        SetAdditionalAction("/U", mouseUp);
        // MouseUp is also loaded from /A in LoadActions. Clearing /A here leaves /AA /U as the
        // only place the action is stored.
        annotationDictionary[PdfNames.A] = null;
      }
    }

    public PdfAction PageOpen
    {
      get
      {
        return pageOpen;
      }

      set
      {
        pageOpen = value;
        SetAdditionalAction("/PO", pageOpen);
      }
    }

    public PdfAction PageClose
    {
      get
      {
        return pageClose;
      }

      set
      {
        pageClose = value;
        SetAdditionalAction("/PC", pageClose);
      }
    }

    public PdfAction PageVisible
    {
      get
      {
        return pageVisible;
      }

      set
      {
        pageVisible = value;
        SetAdditionalAction("/PV", pageVisible);
      }
    }

    public PdfAction PageInvisible
    {
      get
      {
        return pageInvisible;
      }

      set
      {
        pageInvisible = value;
        SetAdditionalAction("/PI", pageInvisible);
      }
    }

    public PdfPage Page
    {
      get
      {
        return page;
      }

      internal set
      {
        page = value;
        if (page != null)
        {
          // Once a page is known, the visual rectangle set earlier is converted to page
          // coordinates and stored in /Rect.
          if (visualRectangle != null)
          {
            Rectangle = PdfPageHelper.VisualToPageRectangle(visualRectangle, page);
          }
          if (Rotation == 0)
          {
            // The page rotation is inherited only when the annotation has no rotation of its own
            // and no /P entry; PdfAnnotationCollection sets Page before writing /P, so a newly
            // added annotation inherits it.
            if (page.Rotation != 0 && annotationDictionary["/P"] == null)
            {
              Rotation = page.Rotation;
            }
          }
        }
      }
    }

    public PdfPopupAnnotation Popup
    {
      get
      {
        return popup;
      }
      set
      {
        // SortMemory is called on the popup being replaced and FreeStore on the new one with this
        // annotation; /Popup always follows the field, and null removes the entry.
        if (popup != null)
        {
          popup.SortMemory();
        }
        popup = value;
        if (popup == null)
        {
          AnnotationDictionary[PdfNames.Popup] = null;
        }
        else
        {
          AnnotationDictionary[PdfNames.Popup] = popup.AnnotationDictionary;
          popup.FreeStore(this);
        }
      }
    }

    public virtual int Rotation
    {
      get
      {
        // A missing /Rotate reads as 0, and negative values are folded into the 0 to 360 range,
        // e.g. -90 becomes 270.
        int angle = annotationDictionary.GetKeyValueAsInt("/Rotate", 0);
        if (angle < 0)
        {
          angle = 360 + angle;
        }
        return angle;
      }
      set
      {
        // Only the four right angles are accepted; any other value throws before the dictionary is
        // touched.
        switch (value)
        {
          case 0:
          case 90:
          case 180:
          case 270:
            break;
          default:
            throw new ArgumentOutOfRangeException("Rotation");
        }
        annotationDictionary[PdfNames.Rotate] = new PdfCosNumber(value);
        // Keeps the appearance's /Matrix in step with the new angle through OpenProject.
        if (appearance != null)
        {
          appearance.OpenProject = value;
        }
      }
    }

    public string ID
    {
      get
      {
        // A missing /NM reads as an empty string; setting null removes the entry.
        return annotationDictionary.GetKeyValueAsString(PdfNames.NM, "");
      }
      set
      {
        if (value != null)
        {
          annotationDictionary[PdfNames.NM] = new PdfCosString(value);
        }
        else
        {
          annotationDictionary[PdfNames.NM] = null;
        }
      }
    }

    public virtual string Contents
    {
      get
      {
        return annotationDictionary.GetKeyValueAsString("/Contents", "");
      }
      set
      {
        // Writes only when the text differs, so assigning the current value leaves the dictionary
        // untouched.
        if (value != Contents)
        {
          annotationDictionary[PdfNames.Contents] = new PdfCosString(value);
        }
      }
    }

    public  DateTime CreationDate
    {
      get
      {
        return PdfTokenConverter.ParseDate(annotationDictionary.GetKeyValueAsString("/CreationDate", ""));
      }
      set
      {
        if (value != CreationDate)
        {
          annotationDictionary[PdfNames.CreationDate] = new PdfCosString(PdfTokenConverter.FormatDate(value));
        }
      }
    }

    public DateTime ModifiedDate
    {
      get
      {
        return PdfTokenConverter.ParseDate(annotationDictionary.GetKeyValueAsString("/M", ""));
      }
      set
      {
        if (value != ModifiedDate)
        {
          annotationDictionary[PdfNames.M] = new PdfCosString(PdfTokenConverter.FormatDate(value));
        }
      }

    }

    public bool Invisible
    {
      get
      {
        // Each flag property tests or sets one bit of /F, from 0x0001 here up to 0x0200 for
        // LockedContents.
        return GetFlag(0x0001);
      }
      set
      {
        SetFlag(0x0001, value);
      }
    }

    public bool Hidden
    {
      get
      {
        return GetFlag(0x0002);
      }
      set
      {
        SetFlag(0x0002, value);
      }
    }

    public bool Print
    {
      get
      {
        return GetFlag(0x0004);
      }
      set
      {
        SetFlag(0x0004, value);
      }
    }

    public bool NoZoom
    {
      get
      {
        return GetFlag(0x0008);
      }
      set
      {
        SetFlag(0x0008, value);
      }
    }

    public bool NoRotate
    {
      get
      {
        return GetFlag(0x0010);
      }
      set
      {
        SetFlag(0x0010, value);
      }
    }

    public bool NoView
    {
      get
      {
        return GetFlag(0x0020);
      }
      set
      {
        SetFlag(0x0020, value);
      }
    }

    public bool ReadOnly
    {
      get
      {
        return GetFlag(0x0040);
      }
      set
      {
        SetFlag(0x0040, value);
      }
    }

    public bool Locked
    {
      get
      {
        return GetFlag(0x0080);
      }
      set
      {
        SetFlag(0x0080, value);
      }
    }

    public bool ToggleNoView
    {
      get
      {
        return GetFlag(0x0100);
      }
      set
      {
        SetFlag(0x0100, value);
      }
    }

    public bool LockedContents
    {
      get
      {
        return GetFlag(0x0200);
      }
      set
      {
        SetFlag(0x0200, value);
      }
    }

    internal virtual Graphics.PdfStandardRectangle Rectangle
    {
      get
      {
        // A missing /Rect, or one that is not an array, yields a default rectangle instead of
        // null.
        PdfCosArray rect = annotationDictionary[PdfNames.Rect] as PdfCosArray;
        if (rect == null)
        {
          return new Graphics.PdfStandardRectangle();
        }
        return new Graphics.PdfStandardRectangle(rect);
      }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("PdfRectangle", "The annotation rectangle cannot be null.");
        }
        // Corners are normalised so the lower-left corner is below and left of the upper-right
        // one, e.g. LLX 200 and URX 50 become LLX 50 and URX 200; this changes the object passed
        // in.
        if (value.LLX > value.URX)
        {
          double llx = value.LLX;
          value.LLX = value.URX;
          value.URX = llx;
        }
        if (value.LLY > value.URY)
        {
          double lly = value.LLY;
          value.LLY = value.URY;
          value.URY = lly;
        }
        annotationDictionary[PdfNames.Rect] = value.MediaBoxArray;
      }
    }

    public virtual PdfVisualRectangle VisualRectangle
    {
      get
      {
        // Without a page the cached value is returned; with one, the value is recomputed from
        // /Rect so edits made through Rectangle show up here.
        if (page == null)
        {
          return visualRectangle;
        }
        return PdfPageHelper.PageToVisualRectangle(Rectangle, Page);
      }
      set
      {
        // The cache is updated even when a page exists, so it still holds the latest value if the
        // page is later cleared.
        visualRectangle = value;
        if (page != null)
        {
          Rectangle = PdfPageHelper.VisualToPageRectangle(value, page);
        }
      }
    }

    public virtual PdfAnnotationAppearance NormalAppearance
    {
      get
      {
        return appearance;
      }
      set
      {
        // A new /AP dictionary holding only /N replaces the old one, so any /R or /D appearances
        // are dropped; null removes /AP entirely.
        if (appearance != value)
        {
          appearance = value;
          if (appearance != null)
          {
            PdfCosDictionary tmp = new PdfCosDictionary();
            tmp[PdfNames.N] = appearance.ContentStreamContainer;
            annotationDictionary[PdfNames.AP] = tmp;
            isStandardAppearance = false;
          }
          else
          {
            annotationDictionary[PdfNames.AP] = null;
          }
        }
      }
    }

    public void Flatten()
    {
      Flatten(null);
    }

    public virtual void Flatten(PdfStructureElement structureElement)
    {
      // Hidden or invisible annotations are not drawn, but they are still removed from the page at
      // the end.
      if (!Hidden)
      {
        if (!Invisible)
        {
          PdfCosStream flattenStream = null;
          bool isNewStream = true;
          // A page whose /Contents is a single stream is rewritten as a one-element array so that
          // a layer stream can be appended next to it.
          PdfCosArray contentsArray = (Page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray);
          if (contentsArray == null && Page.ContentStreamContainer[PdfNames.Contents] is PdfCosStream singleStream)
          {
            contentsArray = new PdfCosArray(new double[0]);
            contentsArray.Add(singleStream);
            Page.ContentStreamContainer[PdfNames.Contents] = contentsArray;
          }
          int index = 0;
          // Scans every content stream for the library's annotations layer; the loop does not stop
          // at a match, so the last tagged stream is the one reused.
          while (index < contentsArray.Length)
          {
            PdfCosStream contentStream = contentsArray[index] as PdfCosStream;
            if (contentStream.GetKeyValueAsString(PdfLibraryNames.Type, "") == PdfLibraryNames.AnnotationsLayer.Value)
            {
              flattenStream = contentStream;
              isNewStream = false;
            }
            index++;
          }
          // With no layer yet, a fresh stream tagged as the annotations layer is created; it is
          // appended to /Contents only after OrderSolution has written to it.
          if (flattenStream == null)
          {
            flattenStream = new PdfCosStream();
            flattenStream[PdfLibraryNames.Type] = PdfLibraryNames.AnnotationsLayer;
            flattenStream.InternalStream = new PdfBlockStream();
          }
          if (structureElement != null)
          {
            Page.Graphics.BeginStructureElement(structureElement);
          }
          // A compressed layer is replaced by its decoded data and /Filter is removed, so the
          // bytes written next are added to plain content rather than to encoded data.
          if (flattenStream[PdfNames.Filter] != null)
          {
            flattenStream.InternalStream = flattenStream.DecodedStream;
            flattenStream[PdfNames.Filter] = null;
          }
          // OrderSolution writes into the layer's internal stream, between the structure element
          // calls when an element is given.
          OrderSolution(flattenStream.InternalStream, false);
          if (structureElement != null)
          {
            Page.Graphics.EndStructureElement();
          }
          if (isNewStream)
          {
            contentsArray.Add(flattenStream);
          }
        }
      }
      // Removing from Page.Annotations runs PdfAnnotationCollection.RemoveItem, which sets Page to
      // null, so this must come after every use of Page above; Page must already be set when
      // Flatten is called.
      Page.Annotations.Remove(this);
    }

    public void CreateAppearance(bool overrideExisting)
    {
      // Rebuilds only when /AP is missing or not a dictionary, unless overrideExisting is true;
      // the base RebuildAppearance does nothing, so only subclasses that override it produce an
      // appearance.
      if (((annotationDictionary[PdfNames.AP] as PdfCosDictionary) == null) || overrideExisting)
      {
        RebuildAppearance();
      }
    }

    internal static PdfAnnotation AllocatePackage(PdfCosDictionary dictionary)
    {
      PdfAnnotation annotation = null;
      // Dispatches on /Subtype; a missing subtype reads as an empty string and, like any subtype
      // not listed, falls through to the plain PdfAnnotation. Highlight, Underline, StrikeOut and
      // Squiggly share PdfTextMarkupAnnotation.
      string sValue = dictionary.GetKeyValueAsString(PdfNames.Subtype, "");
      if (sValue == "/Text")
      {
        annotation = new PdfTextAnnotation(dictionary);
      }
      else if (sValue == "/Stamp")
      {
        annotation = new PdfRubberStampAnnotation(dictionary);
      }
      else if (sValue == "/FileAttachment")
      {
        annotation = new PdfFileAttachmentAnnotation(dictionary);
      }
      else if (sValue == "/Circle")
      {
        annotation = new PdfCircleAnnotation(dictionary);
      }
      else if (sValue == "/Square")
      {
        annotation = new PdfSquareAnnotation(dictionary);
      }
      else if (sValue == "/Ink")
      {
        // Ink is the only subtype that gets SaveActivity called right after construction.
        annotation = new PdfInkAnnotation(dictionary);
        (annotation as PdfInkAnnotation).SaveActivity();
      }
      else if (sValue == "/Line")
      {
        annotation = new PdfLineAnnotation(dictionary);
      }
      else if (sValue == "/Link")
      {
        annotation = new PdfLinkAnnotation(dictionary);
      }
      else if (sValue == "/Highlight")
      {
        annotation = new PdfTextMarkupAnnotation(dictionary);
      }
      else if (sValue == "/Underline")
      {
        annotation = new PdfTextMarkupAnnotation(dictionary);
      }
      else if (sValue == "/StrikeOut")
      {
        annotation = new PdfTextMarkupAnnotation(dictionary);
      }
      else if (sValue == "/Squiggly")
      {
        annotation = new PdfTextMarkupAnnotation(dictionary);
      }
      else if (sValue == "/FreeText")
      {
        annotation = new PdfFreeTextAnnotation(dictionary);
      }
      else if (sValue == "/Screen")
      {
        annotation = new PdfScreenAnnotation(dictionary);
      }
      else if (sValue == "/Sound")
      {
        annotation = new PdfSoundAnnotation(dictionary);
      }
      else if (sValue == "/RichMedia")
      {
        annotation = new PdfRichMediaAnnotation(dictionary);
      }
      else if (sValue == "/Polygon")
      {
        annotation = new PdfPolygonAnnotation(dictionary);
      }
      else if (sValue == "/PolyLine")
      {
        annotation = new PdfPolylineAnnotation(dictionary);
      }
      else if (sValue == "/3D")
      {
        annotation = new Pdf3DAnnotation(dictionary);
      }
      else if (sValue == "/Redact")
      {
        annotation = new PdfRedactionAnnotation(dictionary);
      }
      else if (sValue == "/Popup")
      {
        annotation = new PdfPopupAnnotation(dictionary);
      }
      else
      {
        // unsupported annotation
        annotation = new PdfAnnotation(dictionary);
      }
      return annotation;
    }

    internal virtual PdfCosStream HideQueue()
    {
      return PdfFormFieldHelper.GetAppearanceStream(this, annotationDictionary);
    }

    internal virtual void RebuildAppearance()
    {
    }

    internal virtual void LoadAppearance()
    {
      // Wraps /AP /N only when it is a single stream with a /BBox; an /N holding a dictionary of
      // states, or a stream without /BBox, leaves appearance null. The /BBox check matters because
      // OpenProject reads it without a null test.
      if (annotationDictionary[PdfNames.AP] is PdfCosDictionary tmp)
      {
        if (tmp[PdfNames.N] is PdfCosStream appearanceStream)
        {
          if (appearanceStream[PdfNames.BBox] != null)
          {
            appearance = new PdfAnnotationAppearance(appearanceStream);
            // IsModified is cleared after wrapping, so loading alone does not leave the stream
            // marked as changed.
            appearanceStream.IsModified = false;
          }
        }
      }
    }

    internal virtual void LoadActions()
    {
      if (annotationDictionary[PdfNames.AA] is PdfCosDictionary AA)
      {
        InitAdditionalAction(AA, "/E", ref mouseEnter);
        InitAdditionalAction(AA, "/X", ref mouseLeave);
        InitAdditionalAction(AA, "/D", ref mouseDown);
        InitAdditionalAction(AA, "/U", ref mouseUp);
        InitAdditionalAction(AA, "/PO", ref pageOpen);
        InitAdditionalAction(AA, "/PC", ref pageClose);
        InitAdditionalAction(AA, "/PV", ref pageVisible);
        InitAdditionalAction(AA, "/PI", ref pageInvisible);
      }
      // /A is read after /AA, so when both carry an action, MouseUp holds the /A action rather
      // than /AA /U.
      if (annotationDictionary[PdfNames.A] is PdfCosDictionary A)
      {
        mouseUp = PdfAction.CreateAction(A);
      }
    }

    protected void InitAdditionalAction(PdfCosDictionary aaDictionary, string actionKey, ref PdfAction action)
    {
      // Leaves the ref field unchanged when the key is missing or its value is not a dictionary.
      if (aaDictionary[actionKey] is PdfCosDictionary eDictionary)
      {
        action = PdfAction.CreateAction(eDictionary);
      }
    }

    internal void SetAdditionalAction(string actionKey, PdfAction action)
    {
      PdfCosDictionary aaDictionary;
      if (action != null)
      {
        // /AA is created on first use.
        aaDictionary = annotationDictionary[PdfNames.AA] as PdfCosDictionary;
        if (aaDictionary == null)
        {
          aaDictionary = new PdfCosDictionary();
          annotationDictionary[PdfNames.AA] = aaDictionary;
        }
        aaDictionary[actionKey] = action.CosAction;
      }
      else
      {
        aaDictionary = annotationDictionary[PdfNames.AA] as PdfCosDictionary;
        if (aaDictionary != null)
        {
          aaDictionary[actionKey] = null;
          // An /AA emptied by the removal is dropped, so clearing the last action leaves no empty
          // /AA behind.
          if (aaDictionary.Count == 0)
          {
            annotationDictionary[PdfNames.AA] = null;
          }
        }
      }
    }

    internal void OrderSolution(Stream stream, bool flag)
    {
      PdfFormFieldHelper.DetachDatabase(this, annotationDictionary, stream, flag);
    }

    internal void DetachPath()
    {
      if (annotationDictionary[PdfNames.AP] is PdfCosDictionary aDictionary)
      {
        // Visits each /AP entry, such as /N, /R or /D, whose value is a dictionary and passes it
        // to ProcessAppearanceResources; other entries are skipped.
        foreach (string key in aDictionary.Keys)
        {
          PdfCosName typeEntry = PdfNames.GetMatchingName(key);
          if (aDictionary[typeEntry] is PdfCosDictionary appDic)
          {
            ProcessAppearanceResources(appDic);
          }
        }
      }
    }

    internal PdfCosArray CreateRotationMatrix()
    {
      // Identity when Rotation is 0; otherwise a rotation whose translation uses the /Rect width
      // or height. For 90 with width 100, x' = 100 - y and y' = x, so (0,0) maps to (100,0).
      PdfCosArray matrix = new PdfCosArray(new double[] { 1, 0, 0, 1, 0, 0 });
      switch (Rotation)
      {
        case 90:
        case -270:
          matrix = new PdfCosArray(new double[] { 0, 1, -1, 0, Rectangle.Width, 0 });
          break;
        case 180:
        case -180:
          matrix = new PdfCosArray(new double[] { -1, 0, 0, -1, Rectangle.Width, Rectangle.Height });
          break;
        case 270:
        case -90:
          matrix = new PdfCosArray(new double[] { 0, -1, 1, 0, 0, Rectangle.Height });
          break;
      }
      return matrix;
    }

    void ProcessAppearanceResources(PdfCosDictionary appearanceDictionary)
    {
      // One map is shared by all WriteEmbeddedFonts calls within a single call of this method, and
      // a new map is made on each call.
      Dictionary<PdfCosDictionary, PdfCosDictionary> resources = new Dictionary<PdfCosDictionary, PdfCosDictionary>();
      // A /Form dictionary is itself an appearance stream, and only its own /Resources is
      // processed; anything else is treated as a map of appearance states, and each state's
      // /Resources is processed.
      if (appearanceDictionary.GetKeyValueAsString(PdfNames.Subtype, "") == "/Form")
      {
        if (appearanceDictionary[PdfNames.Resources] is PdfCosDictionary resDic)
        {
          PdfPageHelper.WriteEmbeddedFonts(resDic, resources);
        }
        return;
      }
      string[] dicKeys = appearanceDictionary.Keys;
      PdfCosName typeEntry = null;
      for (int i = 0; i < dicKeys.Length; i++)
      {
        typeEntry = PdfNames.GetMatchingName(dicKeys[i]);
        if (appearanceDictionary[typeEntry] is PdfCosDictionary appDic)
        {
          if (appDic[PdfNames.Resources] is PdfCosDictionary resDic)
          {
            PdfPageHelper.WriteEmbeddedFonts(resDic, resources);
          }
        }
      }
    }

    bool GetFlag(int flag)
    {
      int collection = 0;
      // A missing /F counts as 0, so every flag reads false; the test needs all bits of flag set,
      // which for the single-bit values used here means that one bit.
      if (annotationDictionary[PdfNames.F] is PdfCosNumber F)
      {
        collection = (int)F.Value;
      }
      return (collection & flag) == flag;
    }

    internal void SetFlag(int flag, bool value)
    {
      PdfCosNumber F = annotationDictionary[PdfNames.F] as PdfCosNumber;
      // A missing /F is created before the bit is changed.
      if (F == null)
      {
        F = new PdfCosNumber();
        annotationDictionary[PdfNames.F] = F;
      }
      // Example: /F 4 (Print) with Hidden set gives 4 | 2 = 6; clearing Print then gives 6 & ~4 =
      // 2.
      int ourValue = (int)F.Value;
      if (value)
      {
        ourValue |= flag;
      }
      else
      {
        ourValue &= ~flag;
      }
      F.Value = ourValue;
    }
  }
}
