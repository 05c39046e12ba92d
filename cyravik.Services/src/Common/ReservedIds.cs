namespace cyravik.Services.Common
{
    /// <summary>
    /// Registered system ids: the global admin system is 1, as the request filters read it
    /// (Systemreference == 1 marks a global admin).
    /// </summary>
    public enum SystemReferences
    {
        GlobalAdmin = 1
    }

    /// <summary>
    /// System reference of the entries the server creates for itself (e.g. the Api
    /// authentication module configuration): the global system 1.
    /// </summary>
    public enum SystemEntryType
    {
        System = 1
    }

    /// <summary>
    /// Object ids the server reserves: 2 is the user SYSTEM that creates server-made objects.
    /// </summary>
    public enum dvReservedObjectIds
    {
        ReservedSystemUser = 2
    }

    /// <summary>
    /// The root object all objects sit below (object id 1).
    /// </summary>
    public enum dvStandardRoots
    {
        ROOT = 1
    }

    /// <summary>
    /// Registeredsystems.Mailnewuserpassword: 0 gives new users the system's default password,
    /// 1 mails them a generated one.
    /// </summary>
    public enum dvMailnewuserpasswordType
    {
        SendMail = 1
    }

    /// <summary>
    /// Object ids the user lookups take as their root: all user groups is the root object, for which
    /// GetUsersByGroupAndAuthenticationConfigurationId adds no root restriction.
    /// </summary>
    public enum ObjectIdMappings
    {
        AllUserGroupsObjectId = dvStandardRoots.ROOT
    }
}
