using System;
using System.Collections.Generic;

namespace Selvinex.Common {
    /// <summary>
    /// Records the local creation time and an optional list of notices along with the exception.
    /// </summary>
    public class ErrorInfo : Exception {
        public DateTime Time { get; private set; }
        public string[] Notices { get; private set; }
        public ErrorInfo(string message, Exception inner, params string[] notices)
                : base(message, inner) {
            Time = DateTime.Now;
            Notices = notices;
        }
        public ErrorInfo(string message, params string[] notices)
                : this(message, null, notices) { }
        /// <summary>
        /// Rebuilds the array rather than appending in place, so arrays read earlier from Notices
        /// do not change.
        /// </summary>
        public void AddNotice(string notice) {
            var list = new List<string>(Notices);
            list.Add(notice);
            Notices = list.ToArray();
        }
    }
}
