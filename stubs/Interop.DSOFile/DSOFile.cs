// Stand-in for the DSOFile COM interop types (no registry serves them). The COM class itself is created
// by its CLSID at run time; where it is not registered (as here) that creation fails, as on a
// Windows machine without DSOFile.
using System.Collections;

namespace DSOFile
{
    public enum dsoFileOpenOptions
    {
        dsoOptionDefault = 0,
        dsoOptionDontAutoCreate = 1,
        dsoOptionUseMBCStringsForNewSets = 2,
        dsoOptionOpenReadOnlyIfNoWriteAccess = 4
    }

    public enum PropertyType
    {
        dsoPropTypeUnknown = 0,
        dsoPropTypeString = 1,
        dsoPropTypeLong = 2,
        dsoPropTypeDouble = 3,
        dsoPropTypeBool = 4,
        dsoPropTypeDate = 5
    }

    public interface SummaryProperties
    {
        string Title { get; set; }
        string Subject { get; set; }
        string Author { get; set; }
        string Keywords { get; set; }
        string Comments { get; set; }
        string Category { get; set; }
        string Company { get; set; }
        object DateCreated { get; }
        object DateLastSaved { get; }
    }

    public interface CustomProperty
    {
        string Name { get; }
        PropertyType Type { get; }
        object Value { get; set; }
    }

    public interface CustomProperties : IEnumerable
    {
        int Count { get; }
    }

    public interface OleDocumentProperties
    {
        void Open(string sfilename, bool readOnly, dsoFileOpenOptions options);
        void Close(bool saveBeforeClose);
        SummaryProperties SummaryProperties { get; }
        CustomProperties CustomProperties { get; }
    }
}
