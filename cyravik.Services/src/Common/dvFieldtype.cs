namespace cyravik.Services.Common
{
    /// <summary>
    /// Ids of the rows of dwadmin.fieldtypes, as the database script inserts them.
    /// </summary>
    public enum dvFieldtype
    {
        String = 1,
        Numeric = 2,
        Datetime = 3,
        Currency = 4,
        Bool = 5,
        Text = 6
    }
}
