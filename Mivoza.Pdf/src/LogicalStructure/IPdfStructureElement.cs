namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Top of the logical structure: a single structure element or a collection of them.
    /// </summary>
    public interface IPdfStructureElement
    {
    }
}
