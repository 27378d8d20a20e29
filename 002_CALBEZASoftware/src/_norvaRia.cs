/*
 * Windows service that owns one NotificationThread. OnStart creates and starts the thread the
 * first time; later it only clears the suspended flag. Pause and continue forward to the thread's
 * Suspended flag, and stop calls its Stop method. The constructor registers an event log source,
 * and each service callback writes one entry to that log.
 */
using System.Diagnostics;
using System.ServiceProcess;

namespace _CALBEZA_Software
{
    public partial class _norvaRia : ServiceBase
    {
        public string _EventLogApplicationName = "CALBEZA-Software";
        public string _EventLogSource = "CALBEZA WelroNix";
        private NotificationThread _NotificationThread;

        public _norvaRia()
        {
            InitializeComponent();

            // Initialize event log
            eventLog1 = new System.Diagnostics.EventLog();
            // Creating an event source needs administrative rights, so it is done only when the
            // source is not yet registered.
            if (!System.Diagnostics.EventLog.SourceExists(_EventLogSource))
            {
                System.Diagnostics.EventLog.CreateEventSource(_EventLogSource, _EventLogApplicationName);
            }
            eventLog1.Source = _EventLogSource;
            eventLog1.Log = _EventLogApplicationName;
        }


        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled in only when
        /// DEBUG_SERVICE is defined.
        /// </summary>
        [Conditional("DEBUG_SERVICE")]
        static void DebugMode()
        {
            Debugger.Break();
        }


        protected override void OnStart(string[] args)
        {
            eventLog1.WriteEntry("WelroNix Starting");

            // Start the worker thread
            if (_NotificationThread == null)
            {
                _NotificationThread = new NotificationThread();
                if (_NotificationThread != null)
                {
                    _NotificationThread.Start();
                }
            }
            else
            { // unpause
                // A start after the thread already exists only clears the suspended flag; it does
                // not start a second thread.
                _NotificationThread.Suspended = false;
            }
        }

        protected override void OnContinue()
        {
            eventLog1.WriteEntry("WelroNix Continuing");
            if (_NotificationThread != null)
            {
                _NotificationThread.Suspended = false;
            }
        }

        protected override void OnPause()
        {
            eventLog1.WriteEntry("WelroNix Pausing");
            if (_NotificationThread != null)
            {
                _NotificationThread.Suspended = true;
            }
        }

        protected override void OnStop()
        {
            eventLog1.WriteEntry("WelroNix Stopping");
            if (_NotificationThread != null)
            {
                // Stop is called only while the thread reports Running. A thread whose TMain
                // already ended has set Running to false itself.
                if (_NotificationThread.Running)
                {
                    if (_NotificationThread.Status == "Suspended")
                    {
                        _NotificationThread.Suspended = false;
                    }

                    _NotificationThread.Stop();
                }
            }
        }

 
        
    }
}
