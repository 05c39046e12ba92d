/*
 * Lists six brand identifiers plus ALL, which is zero and hence the default.
 */
namespace cyravik.Admin.Logic.Database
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
