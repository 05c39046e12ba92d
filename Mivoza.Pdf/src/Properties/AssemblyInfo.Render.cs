using System.Runtime.CompilerServices;

// The renderer (050, Mivoza.Pdf.Render) works on the library's internal font, stream and
// content-parser members.
[assembly: InternalsVisibleTo("Mivoza.Pdf.Render")]
