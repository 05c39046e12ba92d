namespace cyravik.Services.Common
{
    /// <summary>
    /// How a constraint item (Constritems.Andor) joins the items before it: 0 starts a new OR
    /// group, 1 ANDs the item into the current group (see BackendConstraintReader).
    /// </summary>
    public enum AndOrValue
    {
        OR = 0,
        AND = 1
    }
}
