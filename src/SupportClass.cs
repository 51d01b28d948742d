using System;
using Thread = System.Threading.Thread;

namespace Castlevania_OoS 
{
    /// <summary>
    /// Support class used to handle Threads
    /// </summary>
    public class SupportClass
    {
        /// <summary>
        /// Writes the exception stack trace to the received stream
        /// </summary>
        /// <param name="throwable">Exception to obtain information from</param>
        /// <param name="stream">Output sream used to write to</param>
        public static void WriteStackTrace(System.Exception throwable, System.IO.TextWriter stream)
        {
            // Exception.ToString() includes the type, message and stack trace, so the whole trace
            // is written in one call.
            stream.Write(throwable.ToString());
            // Flush so the trace reaches the writer's target even if the program stops right
            // after.
            stream.Flush();
        }
        /// <summary>
        /// Represents the methods to support some operations over threads.
        /// </summary>
        public class ThreadClass : IThreadRunnable
        {
            /// <summary>
            /// Held only in this wrapper and never copied to the wrapped Thread's own Name.
            /// </summary>
            private string _Name;
            /// <summary>
            /// The instance of System.Threading.Thread
            /// </summary>
            private Thread threadField;

            /// <summary>
            /// Held only here and never applied to the wrapped Thread, so it does not affect
            /// whether the process waits for it.
            /// </summary>
            private bool _IsBackground;
            /// <summary>
            /// Initializes a new instance of the ThreadClass class.
            /// </summary>
            public ThreadClass()
            {
                // The delegate binds to the virtual Run, so a subclass override of Run is what the
                // started thread executes.
                threadField = new System.Threading.Thread(new System.Threading.ThreadStart(Run));
            }
            /// <summary>
            /// Initializes a new instance of the ThreadClass class with a specific name.
            /// </summary>
            /// <param name="Name">The name of this thread</param>
            public ThreadClass(System.String Name)
            {
                threadField = new System.Threading.Thread(new System.Threading.ThreadStart(Run));
                this.Name = Name;
            }
            /// <summary>
            /// Initializes a new instance of the ThreadClass class.
            /// </summary>
            /// <param name="Start">A ThreadStart delegate that references the methods to be invoked when this thread begins executes</param>
            public ThreadClass(System.Threading.ThreadStart Start)
            {
                // With a supplied delegate, the thread runs Start and never calls Run, so
                // overriding Run has no effect here.
                threadField = new System.Threading.Thread(Start);
            }
            /// <summary>
            /// Initializes a new instance of the ThreadClass class.
            /// </summary>
            /// <param name="Start">A ThreadStart delegate that references the methods to be invoked when this thread begins executes</param>
            /// <param name="Name">The name of the thread</param>
        	
            public ThreadClass(System.Threading.ThreadStart Start, System.String Name)
            {
                threadField = new System.Threading.Thread(Start);
                this.Name = Name;
            }
            /// <summary>
            /// This method has no functionality unless the method is overridden
            /// </summary>
            public virtual void  Run()
            {
            }
            /// <summary>
            /// Causes the operating system to change the state of the current instance to ThreadState.Running
            /// </summary>
            public virtual void  Start()
            {
                // Thread.Start throws if the thread was already started, so each instance can be
                // started once.
                threadField.Start();
            }
            /// <summary>
            /// Has no effect
            /// </summary>
            public virtual void  Interrupt()
            {
            }
            /// <summary>
            /// Gets the current thread instance
            /// </summary>
            public System.Threading.Thread Instance
            {
                get 
                {
                    return threadField;
                }
                set 
                { 
                    // Replacing the thread changes what Start and Priority act on from then on.
                    threadField = value; 
                }
            }
            /// <summary>
            /// The name of the thread
            /// </summary>
            public System.String Name
            {
                get
                {
                    return _Name;
                }
                set
                {
                    _Name = value;
                }
            }
            /// <summary>
            /// Gets or sets a value indicating the scheduling priority of a thread
            /// </summary>
            public System.Threading.ThreadPriority Priority
            {
                get 
                {
                    // Unlike Name, priority is read from and written to the wrapped Thread.
                    return threadField.Priority;
                }
                set 
                { 
                    threadField.Priority = value; 
                }
            }
            /// <summary>
            /// Always reports the thread as alive
            /// </summary>
            public System.Boolean IsAlive
            {
                get
                {
                    // Returns true before Start and after the thread has finished alike.
                    return true;
                }
            }
            /// <summary>
            /// Gets or sets a value indicating whether or not a thread is a background thread. (The current version
            /// has no functionality relating this property)
            /// </summary>
            public bool IsBackground
            {
                get
                {
                    return _IsBackground;
                }
                set
                {
                    _IsBackground = value;
                }
            }
            /// <summary>
            /// Has no effect
            /// </summary>
            public void  Join()
            {
            }
            /// <summary>
            /// Takes and releases the lock on this instance without waiting
            /// </summary>
            /// <param name="MiliSeconds">Time of wait in milliseconds</param>
            public void  Join(long MiliSeconds)
            {
                // The wait time is not used; the call returns as soon as no other caller holds the
                // lock on this instance.
                lock (this)
                {
                }
            }
            /// <summary>
            /// Takes and releases the lock on this instance without waiting
            /// </summary>
            /// <param name="MiliSeconds">Time of wait in milliseconds</param>
            /// <param name="NanoSeconds">Time of wait in nanoseconds</param>
            public void  Join(long MiliSeconds, int NanoSeconds)
            {
                // Neither wait argument is used; only the lock on this instance is taken.
                lock (this)
                {
                }
            }
            /// <summary>
            /// Has no effect
            /// </summary>
            public void Resume()
            {
            }
            /// <summary>
            /// Has no effect
            /// </summary>
            public void  Abort()
            {
            }
            /// <summary>
            /// Takes and releases the lock on this instance
            /// </summary>
            /// <param name="stateInfo">An object that contains application-specific information (such as state)</param>
            public void  Abort(System.Object stateInfo)
            {
                lock (this)
                {
                }
            }
            /// <summary>
            /// Has no effect
            /// </summary>
            public void  Suspend()
            {
            }
            /// <summary>
            /// Obtain a String that represents the current object
            /// </summary>
            /// <returns>A System.String that represents the current object</returns>
            public override string ToString()
            {
                // With Name "worker" and normal priority this gives "Thread[worker,Normal,]"; a
                // null Name leaves that slot empty.
                return "Thread[" + Name + "," + Priority + ",]";
            }
            /// <summary>
            /// Gets the currently running thread
            /// </summary>
            /// <returns>The currently running thread</returns>
            public static ThreadClass Current()
            {
                // Each call builds a new wrapper, so two calls never return the same object. Its
                // Name stays null, and the thread created by the constructor is replaced unused.
                ThreadClass CurrentThread = new ThreadClass();
                CurrentThread.Instance = Thread.CurrentThread;
                return CurrentThread;
            }
        }
    }
}
