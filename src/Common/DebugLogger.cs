using System;
using System.Diagnostics;
using System.Linq;


namespace Selvinex.Common
{
    /// <summary>
    /// Kann Exceptions samt deren InnerExceptions vollständig debuggen.
    /// Dies erspart das aufwändige verfolgen einer Verschachtelungs-Tiefe.
    /// Es wird vorausgesetzt, dass die Exceptions noch vorhanden sind.
    /// </summary>
    public class DebugLogger
    {

        #region eindeutige ID für spätere Bezugnahme (z.B. im LogView durch Highlighting)

        /// <summary>
        /// Shared by all instances; every constructor chain ends in the one that takes its value
        /// and increments it, so the first logger gets 0.
        /// </summary>
        private static ulong counter;

        /// <summary>
        /// eindeutige ID
        /// </summary>
        public ulong Identifier { get; private set; }

        #endregion

        #region aufwändige individuelle Settings

        private TraceSwitch trace;

        /// <summary>
        /// im log angezeigter Name
        /// </summary>
        private readonly string name;

        #endregion

        #region initialisierung im Konstruktor


        /// <summary>
        /// Konstruktor mit Angabe eines Namens
        /// </summary>
        /// <param name="name">im log angezeigter Name</param>
        public DebugLogger(string name)
        {
            Identifier = counter++;
            this.name = name;
            // Unset in the application's config file, the switch lets every level through.
            trace = new TraceSwitch(name, name, TraceLevel.Verbose.ToString());
        }


        /// <summary>
        /// Konstruktor, der den Namen aus dem Owner-Objekt entnimmt
        /// </summary>
        /// <param name="owner"></param>
        public DebugLogger(object owner)
            : this(owner.GetType().FullName.Split('.').Last())
        { }


        /// <summary>
        /// Standard-Konstruktor
        /// </summary>
        public DebugLogger()
            : this(typeof(DebugLogger).Name)
        { }


        #endregion

        #region Init + Filterung + Output


        /// <summary>
        /// zentrale Output-Methode
        /// </summary>
        /// <param name="condition">wenn <code>true</code>, dann wird geloggt</param>
        /// <param name="args">Objekte, die per ToString besser lesbar gemacht werden</param>
        [Conditional("DEBUG")]
        private void Output(bool condition, object[] args)
        {
            // The message and category are built only for a line that is written.
            if (condition)
                Trace.WriteLine(String.Join(" ", args), String.Format("{0} {1}", name, Identifier));
        }


        #endregion

        #region Error


        /// <summary>
        /// für Programm-Fehler, die durch Fixing behoben werden müssen
        /// </summary>
        /// <param name="args">Meldung</param>
        [Conditional("DEBUG")]
        public void Error(params object[] args) { Output(trace.TraceError, args); }


        /// <summary>
        /// für Programm-Fehler, die durch Fixing behoben werden müssen
        /// </summary>
        [Conditional("DEBUG")]
        public void ErrorIf(bool condition, params object[] args) { Output(condition && trace.TraceError, args); }


        #endregion

        #region Warning


        /// <summary>
        /// für Programm-Situationen, die vermutlich ein nachträgliche Fehlbearbeitung zur Folge haben.
        /// </summary>
        /// <param name="args">Meldung</param>
        [Conditional("DEBUG")]
        public void Warning(params object[] args) { Output(trace.TraceWarning, args); }


        /// <summary>
        /// für Programm-Situationen, die vermutlich ein nachträgliche Fehlbearbeitung zur Folge haben.
        /// </summary>
        [Conditional("DEBUG")]
        public void WarningIf(bool condition, params object[] args) { Output(condition && trace.TraceWarning, args); }


        #endregion

        #region Info


        /// <summary>
        /// für Programm- und Datenfluss-Informationen, die auch reguläre Prozesse beschreiben
        /// </summary>
        /// <param name="args">Meldung</param>
        [Conditional("DEBUG")]
        public void Info(params object[] args) { Output(trace.TraceInfo, args); }


        /// <summary>
        /// für Programm- und Datenfluss-Informationen, die auch reguläre Prozesse beschreiben
        /// </summary>
        [Conditional("DEBUG")]
        public void InfoIf(bool condition, params object[] args) { Output(condition && trace.TraceInfo, args); }


        #endregion

        #region Verbose


        /// <summary>
        /// für hochfrequente Details public staticer Prozesse und deren verarbeitete Daten
        /// </summary>
        /// <param name="args">Meldung</param>
        [Conditional("DEBUG")]
        public void Verbose(params object[] args) { Output(trace.TraceVerbose, args); }


        /// <summary>
        /// für hochfrequente Details public staticer Prozesse und deren verarbeitete Daten
        /// </summary>
        [Conditional("DEBUG")]
        public void VerboseIf(bool condition, params object[] args) { Output(condition && trace.TraceVerbose, args); }


        #endregion

        #region Exception (deep processing)


        /// <summary>
        /// zum Verfolgen aller geschachtelter Exceptions bis zum eigentlichen Verursacher
        /// </summary>
        /// <param name="e">geworfene Exception</param>
        [Conditional("DEBUG")]
        public void Exception(Exception e)
        {
            // Like every member marked Conditional("DEBUG"), calls to this method are removed from
            // callers compiled without DEBUG, including the evaluation of their arguments, so side
            // effects in those arguments happen only in debug builds. The loop walks to the
            // innermost exception; a null e throws here.
            for (; e.InnerException != null; e = e.InnerException)
            { }
            Error(e.GetType().Name, e.Message);

            // StackTrace is null for an exception that was never thrown.
            if (e.StackTrace != null)
            {
                string[] stacktrace = e.StackTrace.Split('\n');
                foreach (string line in stacktrace)
                {
                    Error(line.TrimEnd('\r'));
                }
            }
        }

        #endregion
    }
}
