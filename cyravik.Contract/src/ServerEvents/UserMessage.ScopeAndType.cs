/*
 * These enums classify server-sent user messages by audience scope and by kind.
 */
namespace cyravik.Contract.ServerEvents
{
    public enum UserMessageScope { None, Workflow, UserList, BatchImport, User, Business }
    public enum UserMessageType { None, RefreshUI, TaskAssigned, BEEP }
}
