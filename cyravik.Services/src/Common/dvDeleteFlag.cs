namespace cyravik.Services.Common
{
    /// <summary>
    /// Values of Objects.Deleteflag: 0 is not deleted, 1 is the flag a delete sets, values up to 2
    /// still count as present (the services test Deleteflag &lt;= 2), All lets every flag through.
    /// </summary>
    public enum dvDeleteFlag
    {
        NOTDELETED = 0,
        DeletedSimpleFlag = 1,
        TO_BE_ARCHIVED = 2,
        All = int.MaxValue
    }
}
