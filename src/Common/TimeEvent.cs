/*
 * Base for events that record who raised them and the local time of creation; ToString gives only
 * the runtime class name, which subclasses extend with their payload.
 */
using System;

namespace Selvinex.Common
{
    /// <summary>
    /// Gets or sets sender information with time.
    /// </summary>
    public class TimeEvent : EventArgs
    {
        public object Sender { get; private set; }
        public DateTime Time { get; private set; }

        /// <summary>
        /// Constructs event with given data.
        /// </summary>
        /// <param name="sender">Object that fires event.</param>
        public TimeEvent(object sender)
        {
            Sender = sender;
            // Local time via DateTime.Now, set once at construction, not when handlers run.
            Time = DateTime.Now;
        }

        /// <summary>
        /// Gets a descriptive string of event.
        /// </summary>
        /// <returns>Representational string.</returns>
        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
