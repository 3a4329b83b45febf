using System.Diagnostics;
using System.Linq;

namespace Welvitor.OfficeAddin.Net
{
    /// <summary>
    /// The add-in's log, written to the trace listeners of the process that loaded it.
    /// </summary>
    public static class Logger
    {
        public enum Level
        {
            Debug,
            Error
        }

        public static void Log(Level level, string format, params object[] args)
        {
            // The level name becomes the trace category, so an entry reads like "Error: message".
            Trace.WriteLine(string.Format(format, args), level.ToString());
        }

        /// <summary>
        /// Logs the calling method with its arguments.
        /// </summary>
        public static void LogStack(Level level = Level.Debug, params object[] args)
        {
            // Frame 1 is LogStack's caller. A null args array logs no arguments, and null elements
            // log as "null".
            var method = new StackFrame(1).GetMethod();
            Log(level, "{0}.{1}({2})", method.DeclaringType.Name, method.Name, string.Join(", ", (args ?? new object[0]).Select(a => a ?? "null")));
        }
    }
}
