// Stand-in for the backend's data library (Neocron.Pegasus.Data), which is not in the repository:
// the system log entry and its types.
using System;

namespace Neocron.Pegasus.Data.Enums
{
    public enum SystemLogEnums
    {
        Info,
        Warning,
        Error,
        Critical,
        Debug,
        Unknown,
        ChatMessage,
        ChatSpam,
        ChatExcessiveSpam,
        MissionChatMessage
    }
}

namespace Neocron.Pegasus.Data.Dto
{
    public class SystemLog
    {
        public DateTime TimeStamp { get; set; }
        public string Context { get; set; }
        public Enums.SystemLogEnums Type { get; set; }
        public string Message { get; set; }
    }
}
