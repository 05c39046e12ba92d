// Stand-in for log4net.Ext.Json: SerializedLayout writes each logging event as one JSON object per line
// (date, level, logger, thread, message, exception).
using System.IO;
using System.Text;
using log4net.Core;

namespace log4net.Layout
{
    public class SerializedLayout : LayoutSkeleton
    {
        public SerializedLayout()
        {
            IgnoresException = false;
        }

        public override void ActivateOptions()
        {
        }

        public override void Format(TextWriter writer, LoggingEvent loggingEvent)
        {
            var sb = new StringBuilder("{");
            Append(sb, "date", loggingEvent.TimeStamp.ToString("o"), true);
            Append(sb, "level", loggingEvent.Level?.Name, false);
            Append(sb, "logger", loggingEvent.LoggerName, false);
            Append(sb, "thread", loggingEvent.ThreadName, false);
            Append(sb, "message", loggingEvent.RenderedMessage, false);
            var exception = loggingEvent.GetExceptionString();
            if (!string.IsNullOrEmpty(exception))
                Append(sb, "exception", exception, false);
            sb.Append('}');
            writer.WriteLine(sb.ToString());
        }

        private static void Append(StringBuilder sb, string name, string value, bool first)
        {
            if (!first) sb.Append(',');
            sb.Append('"').Append(name).Append("\":");
            if (value == null)
            {
                sb.Append("null");
                return;
            }
            sb.Append('"');
            foreach (var c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
