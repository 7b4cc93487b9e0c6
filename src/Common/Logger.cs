/*
 * Provides debug logging hooks whose calls are dropped from builds without the DEBUG symbol, a
 * trace listener that writes time-stamped lines to a file, and an exception that records its
 * creation time and a list of notices that can grow.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Selvinex.Common
{
    public class DebugLogger
    {
        /// <summary>
        /// Shared by all instances, so loggers receive sequential identifiers starting at 0.
        /// </summary>
        static ulong counter = 0;

        readonly TraceSwitch trace;

        public ulong Identifier { get; private set; }

        public DebugLogger(string name)
        {
            Identifier = counter++;
        }

        public DebugLogger(object owner) : this(owner.GetType().FullName.Split('.').Last()) { }
        public DebugLogger() : this(typeof(DebugLogger).Name) { }

        /// <summary>
        /// When DEBUG is not defined, calls to these methods and the evaluation of their arguments
        /// are removed.
        /// </summary>
        [Conditional("DEBUG")] void Output(bool condition, object[] args) { }

        [Conditional("DEBUG")] public void Error(params object[] args) { }
        [Conditional("DEBUG")] public void ErrorIf(bool condition, params object[] args) { }

        [Conditional("DEBUG")] public void Warning(params object[] args) { }
        [Conditional("DEBUG")] public void WarningIf(bool condition, params object[] args) { }

        [Conditional("DEBUG")] public void Info(params object[] args) { }
        [Conditional("DEBUG")] public void InfoIf(bool condition, params object[] args) { }

        [Conditional("DEBUG")] public void Verbose(params object[] args) { }
        [Conditional("DEBUG")] public void VerboseIf(bool condition, params object[] args) { }

        [Conditional("DEBUG")]
        public void Exception(Exception e)
        {
            // Keeps the stack trace of the innermost exception that has one; an outer exception
            // with a trace and an inner one without keeps the outer trace.
            var trace = e.StackTrace;
            while (e.InnerException != null)
            {
                e = e.InnerException;
                if (e.StackTrace != null) trace = e.StackTrace;
            }

            if (trace != null)
            {
                foreach (var row in trace.Split('\n'))
                {
                }
            }
        }
    }

    public class DebugLoggerWriter : TextWriterTraceListener
    {
        /// <summary>
        /// FileMode.Create replaces any existing file with the same name.
        /// </summary>
        public DebugLoggerWriter(string file) : base(new FileStream(file, FileMode.Create))
        {
        }

        public override void WriteLine(string message, string category)
        {
            // Each line reads as hours:minutes:seconds.milliseconds, category and message,
            // separated by tabs.
            base.WriteLine(string.Format("{0:HH:mm:ss.fff}\t{1}\t{2}", DateTime.Now, category, message));
        }
    }

    public class ErrorInfo : Exception
    {
        public DateTime Time { get; private set; }
        public string[] Notices { get; private set; }

        public ErrorInfo(string message, Exception inner, params string[] notices) : base(message, inner)
        {
            // Local time at construction, which may differ from the time the exception is thrown.
            Time = DateTime.Now;
            Notices = notices;
        }

        public ErrorInfo(string message, params string[] notices) : this(message, null, notices)
        {
        }

        /// <summary>
        /// Builds a new array on each call, so arrays read earlier keep their old content; a null
        /// Notices array makes AddRange throw ArgumentNullException.
        /// </summary>
        public void AddNotice(string notice)
        {
            var list = new List<string>();
            list.AddRange(Notices);
            list.Add(notice);
            Notices = list.ToArray();
        }
    }
}
