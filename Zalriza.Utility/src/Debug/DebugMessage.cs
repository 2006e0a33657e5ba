/*
 * Log entries carry a level, a time and text. Level defaults to Debug and time to DateTime.Now.
 * ToString gives "[Debug] [time] - text", with the time in the current culture's format.
 */
using System;

namespace Zalriza.Utility.Debug
{
    public enum DebugLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public class DebugMessage
    {
        public DateTime DateTime { get; set; }

        public String Message { get; set; }

        public DebugLevel Level { get; set; }

        public DebugMessage(string message, DebugLevel level = DebugLevel.Debug, DateTime? dateTime = null)
        {
            DateTime = dateTime ?? DateTime.Now;
            Message = message;
            Level = level;
        }

        public override string ToString()
        {
            return string.Format("[{0}] [{1}] - {2}",Level, DateTime, Message);
        }
    }
}
