/*
 * A subclass of Extendedattributes that adds no members of its own.
 */
namespace cyravik.Data.Dal
{
    public class Extendedtextattributes : Extendedattributes  {}
}
