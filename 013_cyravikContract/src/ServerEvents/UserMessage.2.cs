namespace cyravik.Contract.ServerEvents
{
    /// <summary>
    /// Scope tells clients which view a server message concerns; None means no particular view.
    /// </summary>
    public enum UserMessageScope { None, Workflow, UserList, BatchImport }
    public enum UserMessageType { None, RefreshUI}
}
