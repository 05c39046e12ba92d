// Stand-in for the editing atoms of NovaPDFComponent.LayoutComponentNamespace (novaPDF SDK): the small
// controls that edit one group of LayoutComponent values. Their contents are the SDK's; these are empty
// atoms the layout editor can place, enable and restrict.
using WAFramework;

namespace NovaPDFComponent.LayoutComponentNamespace
{
    public class NameAtom : Atom { }
    public class MeasurementUnitAtom : Atom { }
    public class AnchorsAtom : Atom { }
    public class SizeAtom : Atom { }
    public class AspectRatioAtom : Atom { }
    public class StretchingAtom : Atom { }
    public class RotationAtom : Atom { }
    public class BordersAtom : Atom { }
    public class AllPagesAtom : Atom { }
    public class FirstPageAtom : Atom { }
    public class LastPageAtom : Atom { }
    public class OddPagesAtom : Atom { }
    public class EvenPagesAtom : Atom { }
    public class PagesAtom : Atom { }
}
