// Stand-in for WAFramework.PreviewAtom (novaPDF SDK WAFramework): the atom a component returns as the
// preview of its current preset (a signature, for instance). Rendering is the SDK's; this one is blank.
namespace WAFramework
{
    public class PreviewAtom : Atom
    {
    }
}
