/*
 * Gives the partial MappingHelper class a public parameterless constructor that does no work.
 */
namespace cyravik.Services.Common
{
    public partial class MappingHelper
    {
        public MappingHelper()
        {
        }
    }
}
