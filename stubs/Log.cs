// Stand-in for the framework's logger: it writes to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace BrariVan.Utility.Common.Logging
{
    /// <summary>
    /// Writes log lines to System.Diagnostics.Trace.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Writes a debug line.
        /// </summary>
        public static void Debug(string format, params object[] args)
        {
            Trace.WriteLine(String.Format(format, args), "Debug");
        }

        /// <summary>
        /// Writes an exception under a category.
        /// </summary>
        public static void Error(LoggingCategory category, Exception exception)
        {
            Trace.TraceError("{0}: {1}", category.Name, exception);
        }

        /// <summary>
        /// Writes a message and the exception that caused it.
        /// </summary>
        public static void Error(Exception exception, string format, params object[] args)
        {
            Trace.TraceError("{0} {1}", String.Format(format, args), exception);
        }

        /// <summary>
        /// Writes a warning under a category.
        /// </summary>
        public static void Warn(LoggingCategory category, string message)
        {
            Trace.TraceWarning("{0}: {1}", category.Name, message);
        }

        /// <summary>
        /// Marks the start of a traced piece of work and returns its running stopwatch.
        /// </summary>
        public static Stopwatch TraceIn(LoggingCategory category)
        {
            Trace.WriteLine("In", category.Name);
            return Stopwatch.StartNew();
        }

        /// <summary>
        /// Marks the end of a traced piece of work with the time it took.
        /// </summary>
        public static void TraceOut(LoggingCategory category, Stopwatch stopwatch)
        {
            stopwatch.Stop();
            Trace.WriteLine("Out after " + stopwatch.ElapsedMilliseconds + " ms", category.Name);
        }
    }
}
