/*
 * Base for work that runs on its own thread and reports its life cycle and progress through eight
 * events. Launch starts a new thread that runs Execute, which raises OnStart, calls the derived
 * ExecuteTask, then raises OnFinish, or OnAbort or OnFail if the task ends early. A derived task
 * raises progress, message, error and warning events through the protected helpers. Terminate sets
 * Terminating, which ExecuteTask and Idle are expected to poll, and aborts the thread if it does
 * not end in time. All handlers run on the worker thread, not on the thread that called Launch.
 */
using System;
using System.Threading;

namespace Selvinex.Common
{
    public abstract class TaskThread
    {
        /// <summary>
        /// Gets or sets a logger for debugging purposes.
        /// </summary>
        protected internal DebugLogger logger;

        /// <summary>
        /// Gets or sets a listener receiving events fired by this task.
        /// </summary>
        protected IListener listener;

        /// <summary>
        /// Gets or sets if this task is running.
        /// </summary>
        public bool Running { get; private set; }

        /// <summary>
        /// Gets or sets if this task is terminating.
        /// </summary>
        public bool Terminating { get; protected set; }

        /// <summary>
        /// Gets or sets a tag for custom purposes.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Each event starts with an empty handler, so raising it never meets a null delegate, even
        /// after every listener has unsubscribed.
        /// </summary>
        public event Action<StartEvent> OnStart = _ => { };

        public event Action<FinishEvent> OnFinish = _ => { };

        public event Action<AbortEvent> OnAbort = _ => { };

        public event Action<FailEvent> OnFail = _ => { };

        public event Action<ProgressEvent> OnProgress = _ => { };

        public event Action<MessageEvent> OnMessage = _ => { };

        public event Action<ErrorEvent> OnError = _ => { };

        public event Action<WarningEvent> OnWarning = _ => { };

        /// <summary>
        /// Gets or sets a thread for asynchronous calls.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// Constructs a task thread.
        /// </summary>
        /// <param name="listener">Listener collecting events fired by this task.</param>
        protected TaskThread(IListener listener)
        {
            // The logger is created before any listener is attached and is given the task itself.
            logger = new DebugLogger(this);

            // Subscribe is virtual and is called here, so an override runs before the derived
            // class's constructor body.
            if (listener != null)
                Subscribe(this.listener = listener);
        }

        /// <summary>
        /// Constructs a task thread.
        /// </summary>
        protected TaskThread() : this(null)
        {
        }

        /// <summary>
        /// Launches the task execution in a new thread.
        /// </summary>
        public void Launch()
        {
            // Resetting the flag lets the same task be launched again after an earlier Terminate;
            // each call makes a new thread named after the runtime type.
            Terminating = false;

            // A new Thread is a foreground thread by default, so an unfinished task keeps the
            // process alive until it ends or is terminated.
            thread = new Thread(Execute) { Name = GetType().Name };
            thread.Start();
        }

        /// <summary>
        /// Executed the actual task. This is the only method in inherited classes to be implemented.
        /// </summary>
        protected abstract void ExecuteTask();

        /// <summary>
        /// Joins the task thread.
        /// If it times out it is likely to have crushed and will be aborted.
        /// </summary>
        /// <param name="timeout">Maximum number of millis to wait for threads which are currently active to end.</param>
        public void Terminate(int timeout)
        {
            Terminating = true;

            // Join waits up to timeout milliseconds; a thread still alive after that is aborted,
            // which Execute turns into OnAbort. Without a prior Launch, only the flag is set.
            if (thread != null && !thread.Join(timeout))
                thread.Abort();
        }

        /// <summary>
        /// Waits for the specified delay but returns if termination is requested.
        /// </summary>
        /// <param name="delay">Delay in millis.</param>
        public void Idle(int delay)
        {
            var time = System.DateTime.Now.AddMilliseconds(delay);

            while (time > System.DateTime.Now && !Terminating)
                Thread.Sleep(System.Math.Min(delay / 100, 1000));
        }

        /// <summary>
        /// Executes the task by calling the abstract Execute method.
        /// The appropriate listeners are notified about what's about to happen.
        /// </summary>
        private void Execute()
        {
            try
            {
                // Running is true only while this method runs; the finally block clears it on
                // every path.
                Running = true;
                OnStart(new StartEvent(this));
                ExecuteTask();
                // An exception thrown by an OnStart or OnFinish handler also lands in the catch
                // below and raises OnFail.
                OnFinish(new FinishEvent(this));
            }
            catch (ThreadAbortException)
            {
                // ResetAbort cancels the rethrow the runtime would otherwise do at the end of this
                // catch, so the thread ends normally after OnAbort.
                Thread.ResetAbort();
                OnAbort(new AbortEvent(this));
            }
            catch (Exception e)
            {
                // Any other exception from the task ends it here without rethrowing; it reaches
                // the outside only through the FailEvent's Fault.
                OnFail(new FailEvent(this, e));
            }
            finally
            {
                Running = false;
            }
        }

        /// <summary>
        /// Fires a ProgressEvent to senders of which listener are listening.
        /// The event should be fired by the Execute implementor if progress changes.
        /// </summary>
        /// <param name="progress">Progress in percent.</param>
        protected void Progress(int progress)
        {
            // The value is passed on as given, with no range check.
            OnProgress(new ProgressEvent(this, progress));
        }

        /// <summary>
        /// Fires a MessageEvent to senders of which listener are listening.
        /// The event should be fired by the Execute implementor to inform about messages.
        /// </summary>
        /// <param name="message">Message to transmit.</param>
        /// <param name="tag">Context to message, e.g. ID.</param>
        protected void Message(string message, object tag)
        {
            OnMessage(new MessageEvent(this, message, tag));
        }

        /// <summary>
        /// Fires a MessageEvent to senders of which listener are listening.
        /// The event should be fired by the Execute implementor to inform about messages.
        /// </summary>
        /// <param name="message">Message to transmit.</param>
        protected void Message(string message)
        {
            // Passes a null tag, which MessageEvent.ToString leaves out.
            Message(message, null);
        }

        /// <summary>
        /// Fires an ErrorEvent to senders of which listener are listening.
        /// The event should be fired by the Execute implementor to inform about fatal errors.
        /// </summary>
        /// <param name="error">Exception info.</param>
        protected void Error(System.Exception error)
        {
            OnError(new ErrorEvent(this, error));
        }

        /// <summary>
        /// Fires a WarningEvent to senders of which listener are listening.
        /// The event should be fired by the Execute implementor to inform about non-fetal issues.
        /// </summary>
        /// <param name="warning">Warning info.</param>
        protected void Warning(WarningInfo warning)
        {
            OnWarning(new WarningEvent(this, warning));
        }

        /// <summary>
        /// Subscribes a listener to take control of any task event.
        /// </summary>
        /// <param name="listener">Listener to subscribe.</param>
        public virtual void Subscribe(IListener listener)
        {
            // Attaching the same OnEvent to all eight events routes every kind of event to one
            // listener; subscribing twice delivers each event twice.
            OnStart += listener.OnEvent;
            OnFinish += listener.OnEvent;
            OnAbort += listener.OnEvent;
            OnFail += listener.OnEvent;
            OnProgress += listener.OnEvent;
            OnMessage += listener.OnEvent;
            OnError += listener.OnEvent;
            OnWarning += listener.OnEvent;
        }

        /// <summary>
        /// Unsubscribes a listener to release control over any task event.
        /// </summary>
        /// <param name="listener">Listener to unsubscribe.</param>
        public virtual void Unsubscribe(IListener listener)
        {
            // Removing a handler that was never attached leaves the event unchanged.
            OnStart -= listener.OnEvent;
            OnFinish -= listener.OnEvent;
            OnAbort -= listener.OnEvent;
            OnFail -= listener.OnEvent;
            OnProgress -= listener.OnEvent;
            OnMessage -= listener.OnEvent;
            OnError -= listener.OnEvent;
            OnWarning -= listener.OnEvent;
        }

        /// <summary>
        /// Each nested event class has an internal constructor, so events are created only inside
        /// this assembly. ToString puts the class name before the payload, e.g. "ProgressEvent 40".
        /// </summary>
        public class StartEvent : TimeEvent
        {
            internal StartEvent(TaskThread task)
                : base(task)
            {
            }
        }

        public class FinishEvent : TimeEvent
        {
            internal FinishEvent(TaskThread task)
                : base(task)
            {
            }
        }

        public class AbortEvent : TimeEvent
        {
            internal AbortEvent(TaskThread task)
                : base(task)
            {
            }
        }

        public class FailEvent : TimeEvent
        {
            public Exception Fault { get; private set; }

            internal FailEvent(TaskThread task, Exception fault)
                : base(task)
            {
                Fault = fault;
            }

            public override string ToString()
            {
                // Fault holds the exception caught in Execute, so it is set whenever this event
                // comes from there.
                return Strings.WordSequence(base.ToString(), Fault.Message);
            }
        }

        public class ProgressEvent : TimeEvent
        {
            public int Progress { get; private set; }

            internal ProgressEvent(TaskThread task, int progress)
                : base(task)
            {
                Progress = progress;
            }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(), Progress);
            }
        }

        public class MessageEvent : TimeEvent
        {
            public string Message { get; private set; }
            public object Tag { get; private set; }

            internal MessageEvent(TaskThread task, string message, object tag)
                : base(task)
            {
                Message = message;
                Tag = tag;
            }

            public override string ToString()
            {
                // A null Tag drops out of the text, e.g. "MessageEvent done".
                return Strings.WordSequence(base.ToString(), Message, Tag);
            }
        }

        public class ErrorEvent : TimeEvent
        {
            public Exception Error { get; private set; }

            internal ErrorEvent(TaskThread task, Exception error)
                : base(task)
            {
                Error = error;
            }

            public override string ToString()
            {
                // Error.Message and Warning.Message are read directly, so the error or warning
                // passed in must not be null or ToString throws.
                return Strings.WordSequence(base.ToString(), Error.Message);
            }
        }

        public class WarningEvent : TimeEvent
        {
            public WarningInfo Warning { get; private set; }

            internal WarningEvent(TaskThread task, WarningInfo warning)
                : base(task)
            {
                Warning = warning;
            }

            public override string ToString()
            {
                return Strings.WordSequence(base.ToString(), Warning.Message);
            }
        }
    }
}
