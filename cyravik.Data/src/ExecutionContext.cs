/*
 * Names the two contexts in which data-layer code can run.
 */
namespace cyravik.Data.Dal
{
    public enum ExecutionContext
    {
        UserContext,
        DvImportContext
    }
}
