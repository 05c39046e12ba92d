/*
 * Declares an empty public class that has no members and no behaviour.
 */
namespace cyravik.Licensing
{
    public class AssemblyUtils
    {
    }
}
