/*
 * Wraps the dictionary of a 3D annotation's activation entry and maps its PDF names and booleans
 * to enums and flags. Each getter reads one key from the EntityDictionary held by the base class.
 * When the key is missing or holds an unrecognised name, the getter returns a default. Each setter
 * overwrites its key. A new instance fills every key through the setters, while one built around
 * an existing dictionary reads it as found.
 */
namespace Mivoza.Pdf.Annotations
{
  /// <summary>Represents 3DA entry of 3D annotation.</summary>
  public class Pdf3DActivation : Pdf3DEntity
  {
    /// <summary>
    /// Each assignment goes through a setter, so a new activation writes /A, /AIS, /D, /DIS, /TB
    /// and /NP into the empty container the base constructor creates.
    /// </summary>
    public Pdf3DActivation()
    {
      this.ActivationMode = Pdf3DActivationMode.ExplicitActivation;
      this.ActivationState = Pdf3DActivationState.Live;
      this.DeactivationMode = Pdf3DDeactivationMode.PageInvisible;
      this.DeactivationState = Pdf3DDeactivationState.Uninstantiated;
      this.ShowToolbar = true;
      this.ShowUserInterface = false;
    }

    /// <summary>
    /// Adopts the given dictionary without writing anything, so missing keys appear only as getter
    /// defaults.
    /// </summary>
    internal Pdf3DActivation(Mivoza.Pdf.Core.Cos.PdfCosDictionary dictionary)
      : base(dictionary)
    {
    }

    /// <summary>Gets or sets the activation mode.</summary>
    public Pdf3DActivationMode ActivationMode
    {
      get
      {
        // A missing /A reads as an empty string, which matches no branch and leaves this default.
        Pdf3DActivationMode mode = Pdf3DActivationMode.ExplicitActivation;
        string name = this.EntityDictionary.GetKeyValueAsString("/A", "");
        if (name == "/PO")
          mode = Pdf3DActivationMode.PageOpen;
        else if (name == "/PV")
          mode = Pdf3DActivationMode.PageVisible;
        else if (name == "/XA")
          mode = Pdf3DActivationMode.ExplicitActivation;
        return mode;
      }
      set
      {
        // Any mode other than PageOpen or PageVisible falls through the switch and is stored as
        // /XA.
        string name = "/XA";
        switch (value)
        {
          case Pdf3DActivationMode.PageOpen:
            name = "/PO";
            break;
          case Pdf3DActivationMode.PageVisible:
            name = "/PV";
            break;
        }
        this.EntityDictionary[Mivoza.Pdf.Core.PdfNames.A] = (Mivoza.Pdf.Core.Cos.PdfCosObject) Mivoza.Pdf.Core.PdfNames.GetMatchingName(name);
      }
    }

    /// <summary>Gets or sets the activation state.</summary>
    public Pdf3DActivationState ActivationState
    {
      get
      {
        // A missing /AIS reads as /L, so Live is the default. Any name other than /L, not only /I,
        // reads as Instantiated.
        if (!(this.EntityDictionary.GetKeyValueAsString("/AIS", "/L") == "/L"))
          return Pdf3DActivationState.Instantiated;
        return Pdf3DActivationState.Live;
      }
      set
      {
        string name = value == Pdf3DActivationState.Live ? "/L" : "/I";
        this.EntityDictionary[Mivoza.Pdf.Core.PdfNames.AIS] = (Mivoza.Pdf.Core.Cos.PdfCosObject) Mivoza.Pdf.Core.PdfNames.GetMatchingName(name);
      }
    }

    /// <summary>Gets or sets the deactivation mode.</summary>
    public Pdf3DDeactivationMode DeactivationMode
    {
      get
      {
        // Names other than /PC and /PI, including /XD or a missing key, read as
        // ExplicitDeactivation.
        Pdf3DDeactivationMode mode = Pdf3DDeactivationMode.ExplicitDeactivation;
        string name = this.EntityDictionary.GetKeyValueAsString("/D", "");
        if (name == "/PC")
          mode = Pdf3DDeactivationMode.PageClose;
        else if (name == "/PI")
          mode = Pdf3DDeactivationMode.PageInvisible;
        return mode;
      }
      set
      {
        string name = "/XD";
        if (value == Pdf3DDeactivationMode.PageClose)
          name = "/PC";
        else if (value == Pdf3DDeactivationMode.PageInvisible)
          name = "/PI";
        this.EntityDictionary[Mivoza.Pdf.Core.PdfNames.D] = (Mivoza.Pdf.Core.Cos.PdfCosObject) Mivoza.Pdf.Core.PdfNames.GetMatchingName(name);
      }
    }

    /// <summary>Gets or sets the deactivation state.</summary>
    public Pdf3DDeactivationState DeactivationState
    {
      get
      {
        // A missing /DIS, /U or any other unrecognised name yields Uninstantiated.
        Pdf3DDeactivationState state = Pdf3DDeactivationState.Uninstantiated;
        string name = this.EntityDictionary.GetKeyValueAsString("/DIS", "");
        if (name == "/L")
          state = Pdf3DDeactivationState.Live;
        else if (name == "/I")
          state = Pdf3DDeactivationState.Instantiated;
        return state;
      }
      set
      {
        // Instantiated writes /I, Live writes /L, and every other value keeps /U.
        string name = "/U";
        if (value != Pdf3DDeactivationState.Instantiated)
        {
          if (value == Pdf3DDeactivationState.Live)
            name = "/L";
        }
        else
          name = "/I";
        this.EntityDictionary[Mivoza.Pdf.Core.PdfNames.DIS] = (Mivoza.Pdf.Core.Cos.PdfCosObject) Mivoza.Pdf.Core.PdfNames.GetMatchingName(name);
      }
    }

    /// <summary>Gets or sets value indicatinf whether to show toolbar.</summary>
    public bool ShowToolbar
    {
      get
      {
        return this.EntityDictionary.GetKeyValueAsBool("/TB", true);
      }
      set
      {
        this.EntityDictionary[Mivoza.Pdf.Core.PdfNames.TB] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosBoolean(value);
      }
    }

    /// <summary>Gets or sets value indicating whether to show user interface.</summary>
    public bool ShowUserInterface
    {
      get
      {
        // The getter defaults to true when /NP is absent, but the parameterless constructor writes
        // false. A new activation therefore reads false, while a loaded dictionary lacking /NP
        // reads true.
        return this.EntityDictionary.GetKeyValueAsBool("/NP", true);
      }
      set
      {
        this.EntityDictionary[Mivoza.Pdf.Core.PdfNames.NP] = (Mivoza.Pdf.Core.Cos.PdfCosObject) new Mivoza.Pdf.Core.Cos.PdfCosBoolean(value);
      }
    }
  }
}
