namespace cyravik.Services.Common
{
    /// <summary>
    /// Aclsecurity.Secrule of a row that belongs to no access rule (a user's own or temporary
    /// right): 0, as RuleBasedSecurity reads user rows (Secrule == 0); rule rows carry the rule id.
    /// </summary>
    public enum SecurityRule
    {
        NA = 0
    }
}
