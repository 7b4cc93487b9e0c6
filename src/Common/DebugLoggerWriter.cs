using System;
using System.Diagnostics;
using System.IO;

namespace Selvinex.Common
{
    /// <summary>
    /// gibt das Trace-Log in eine Datei aus.
    /// das Format grenzt optional das Meta-Format der Message-Kategorien ab
    /// </summary>
    public class DebugLoggerWriter : TextWriterTraceListener
    {
        #region Constructor

        /// <summary>
        /// FileMode.Create replaces an existing file of that name with an empty one.
        /// </summary>
        public DebugLoggerWriter(string file)
            : base(new FileStream(file, FileMode.Create))
        { }

        #endregion

        #region alternative WriteLine methode

        public override void WriteLine(string message, string category)
        {
            base.WriteLine(
                String.Format("{0:HH:mm:ss.fff}\t{1}\t{2}", DateTime.Now, category, message));
        }

        #endregion
    }
}
