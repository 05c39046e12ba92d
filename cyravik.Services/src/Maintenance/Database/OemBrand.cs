/*
 * Brand identifiers with fixed numeric values: ALL is zero, the others one to six.
 */
namespace cyravik.Services.Maintenance.Database
{
    public enum OemBrand
    {
        ALL = 0,
        CYRAVIK = 1,
        DRANOVEL = 2,
        SYVOZA = 3,
        ZENREREX = 4,
        DEVELOP = 5,
        IXVENOR = 6
    }
}
