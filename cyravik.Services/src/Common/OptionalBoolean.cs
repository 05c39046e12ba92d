namespace cyravik.Contract.Common
{
    /// <summary>
    /// The int-coded flags of the user session (IsAdmin, IsImportAdmin, ...) hold 1 for true.
    /// </summary>
    public enum OptionalBoolean
    {
        True = 1
    }
}
