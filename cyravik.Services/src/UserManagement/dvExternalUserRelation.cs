namespace cyravik.Services.UserManagement
{

    /// <summary>
    /// The values are explicit, so reordering members keeps their numbers.
    /// </summary>
    internal enum dvExternalUserRelation
    {
        //Not saved in DB.
        None = 0,
        //Groups (to which this user belongs) and RegisteredPrinters come from the AuthenticationPlugin and are saved in the internal-users-tables.
        Link = 1,
        //All Attributes come from the AuthenticationPlugin and are saved in the internal-users-tables.
        Native = 2,
    }
}
