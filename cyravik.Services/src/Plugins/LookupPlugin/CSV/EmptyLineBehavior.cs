/*
 * Choices for how CSV reading treats an empty line.
 */
namespace cyravik.Services.Plugins.LookupPlugin.CSV
{
    public enum EmptyLineBehavior
    {
        NoColumns,
        EmptyColumn,
        Ignore,
        EndOfFile
    }
}
