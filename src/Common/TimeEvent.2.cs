namespace Selvinex.Common
{
    using System;

    /// <summary>
    /// A basic event that only includes the sender and instance time.
    /// </summary>
    public class TimeEvent : EventArgs
    {
        public object Sender { get; private set; }
        public DateTime Time { get; private set; }

        public TimeEvent(object sender) 
        {
            Sender = sender;
            // Local wall-clock time, taken once when the event is created, so it marks when the
            // event was raised rather than when it is handled.
            Time = DateTime.Now;
        }

        public override string ToString()
        {
            // Runtime type name, so derived events name themselves.
            return GetType().Name;
        }
    }
}
