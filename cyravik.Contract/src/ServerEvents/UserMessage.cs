/*
 * Server event message types. UserMessage and MaintenanceMessage extend ServerBaseMessage, whose
 * progress, type, operation and timestamp have private setters, so subclasses and callers can read
 * them but not assign them.
 */
using System;

namespace cyravik.Contract.ServerEvents {
    public class UserMessage : ServerBaseMessage {
        public UserMessageType MsgType { get; set; }
        public UserMessageScope MsgScope { get; set; }

        public int ReceiverId { get; set; }
        public string Message { get; set; }
    }

    public class MaintenanceMessage : ServerBaseMessage {
        public string Message { get; set; }
    }

    public class ServerBaseMessage {
        public int Progress { get; private set; }
        public string MessageType { get; private set; }
        public string Operation { get; private set; }
        public DateTime Datetime { get; private set; }
    }
}
