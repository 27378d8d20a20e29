/*
 * Runs the background work of the notification service. NotificationThread reads the settings and
 * validates the licence. It then creates a FileSystemWatcher for each configured folder, up to the
 * licensed folder count, and loops rechecking the licence until RequestStop is called. Each
 * watcher event goes to the thread pool, where ProcessFile fills an email subject and body from
 * templates, checks the author limit, picks a recipient by folder or plug-in, and sends the mail.
 * The licence limits live in fields that both the loop and the pool threads read.
 * NotificationEventArgs carries a timestamp and a folder for a notification.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace _CALBEZA_Software
{
    /// <summary>
    /// Event data stamped with the local time at construction; Folder is left for the caller to
    /// fill.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        public DateTime DateTime;
        public string Folder;

        /// <summary>
        /// FFF writes up to three fraction digits and drops trailing zeros, so 120 ms prints as
        /// ".12" inside the brackets.
        /// </summary>
        public string DateTimeStr
        {
            get { return (DateTime.ToString("[yyyy-MM-dd HH:mm:ss.FFF]"));  }
        }

        public NotificationEventArgs()
        {
            DateTime = System.DateTime.Now;
        }
    }

    /// <summary>
    /// Runs DoProcessing on its own thread: starts the folder watchers, then rechecks the licence
    /// until a stop is requested. Setting Suspended pauses or resumes it, as Pause() and Resume() do.
    /// </summary>
    public class NotificationThread
    {
        /// <summary>
        /// Set true by Start and false by Stop; OnStop in the service reads it to decide whether
        /// Stop is still needed.
        /// </summary>
        public bool Running;
        /// <summary>
        /// Free-text state; this class sets "Not Initialized", "Started", "Idle" and "Stopped".
        /// </summary>
        public string Status;

        private ThreadStart entryPoint;
        private Thread mainThread;
        private bool _Suspended;
        /// <summary>
        /// The setter also writes _PausePending, so setting this property has the same effect on
        /// the worker loop as Pause() or Resume(). Start() clears only the backing field.
        /// </summary>
        public bool Suspended
        {
            get { return (_Suspended); }
            set { _Suspended = value; _PausePending = value; }
        }

        private _CALBEZA _CALBEZA = new _CALBEZA();
        /// <summary>
        /// Starts true, so the first failed recheck in the loop is logged. Afterwards a failure is
        /// logged only when the check before it succeeded, which avoids one log line every 60 s
        /// while the licence stays invalid.
        /// </summary>
        private bool _LicenseWasValid = true;
        /// <summary>
        /// Fallback limits of one folder and one author, used when the licence features cannot be
        /// read. The watcher loop in DoProcessing and IsAuthorOkay read them.
        /// </summary>
        private int _LicensedFolders = 1;
        private int _LicensedAuthors = 1;
        /// <summary>
        /// Distinct non-empty author ids accepted so far. It grows until it reaches
        /// _LicensedAuthors and is never cleared while the instance lives.
        /// </summary>
        private List<string> _AuthorList = new List<string>();
        private _CALBEZA_License _License;
        /// <summary>
        /// Without a valid licence, only the first two Created events can produce a mail.
        /// </summary>
        private const int _MaxUnlicensedNotifications = 2;

        /// <summary>
        /// Positions in the licence feature list. SaveLicenseInfo adds the values in this same
        /// order, so a stored list read back by LoadLicenseValues lines up with these indexes.
        /// </summary>
        private const int _LICENSE_FOLDERS_FEATURE_NBR = 0;
        private const int _LICENSE_AUTHORS_FEATURE_NBR = 1;
        private const int _LICENSE_SUBDIRS_FEATURE_NBR = 2;
        private bool _LicenseAllowSubdirs = false;
        private const int _LICENSE_PLUGIN_FEATURE_NBR = 3;
        private bool _LicenseAllowPlugin = false;

        private _CALBEZA.AppCode _ThisApp = _CALBEZA.AppCode.NotificationAssistant;
        private string _ThisAppStr = "Notification Assistant";
        private string _LoggedInUser = "Service";

        private _lorriNoSetup _SetupInfo;
        private FileSystemWatcher[] watcherArray;
        /// <summary>
        /// Counts every Created event since start, whether or not a mail followed.
        /// </summary>
        private UInt32 _NotificationCount;

        /// <summary>
        /// Volatile, because the service thread writes these flags while the worker thread polls
        /// them in DoProcessing's loop.
        /// </summary>
        private volatile bool _StopPending;
        private volatile bool _PausePending;
        public void Pause()
        {
            _PausePending = true;
        }
        public void Resume()
        {
            _PausePending = false;
        }

        public void RequestStop()
        {
            _StopPending = true;
        }

        /// <summary>
        /// Creates the thread but does not start it. Start() must be called once to run TMain.
        /// </summary>
        public NotificationThread()
        {
            Running = false;
            Status = "Not Initialized";

            entryPoint = new ThreadStart(this.TMain);
            mainThread = new Thread(entryPoint);
            mainThread.Name = "CALBEZA Notification Thread";
  
        }

 

        /// <summary>
        /// Starts the worker thread, then marks the object as running and not suspended.
        /// </summary>
        public bool Start()
        {

            mainThread.Start();
            Status = "Started";
            Running = true;
            _Suspended = false;
            return (true);
        }

        /// <summary>
        /// Called by the service's OnStop and also at the end of TMain. It sets Status and Running
        /// before aborting the worker thread.
        /// </summary>
        public bool Stop()
        {
            Status = "Stopped";
            Running = false;

            mainThread.Abort();

            return (true);
        }



        /// <summary>
        /// The loop body runs once. DoProcessing returns only after a stop request, and then Stop()
        /// is called.
        /// </summary>
        private void TMain()
        {
            bool stop = false;

            while (stop == false)
            {
                DoProcessing();

                stop = true;

                Status = "Idle";
            }

            Stop();
        }

        /// <summary>
        /// Registers the app, loads settings, validates the licence, and starts watchers once per
        /// instance. It then stays in a recheck loop until _StopPending is set. The licence fields
        /// set here are the limits that ProcessFile and GetNotifyAddressForFolder apply on pool
        /// threads.
        /// </summary>
        public void DoProcessing()
        {
            int cnt;

            _CALBEZA.RegisterApp(_ThisApp, _ThisAppStr);
            _CALBEZA.AppLogin = _LoggedInUser;

            // _SetupInfo is built and read here, before any watcher exists, because OnChanged and
            // ProcessFile read it from pool threads.
            _SetupInfo = new _lorriNoSetup(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\CALBEZA Software\\Notification Assistant\\lorriNo.xml");
            _SetupInfo.ReadDb();
            _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.AppStarted, _LoggedInUser);
            _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.Login, _CALBEZA.AppLogin, "Login");

            // license check. If valid, then raise limits.
            _License = new _CALBEZA_License((int)_ThisApp, Assembly.GetExecutingAssembly().GetName().Version.ToString());
            _License.Key = _SetupInfo.LicenseKey;
            _License.Server = _SetupInfo.LicenseServer;
            _License.Token = _SetupInfo.LicenseToken;

            // On failure the fallback limits stay in place and only the failure is logged. On
            // success the limits are raised from the licence features.
            if (_License.Validate() != _CALBEZA_License.ResultCode.OK)
            {
                _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.License, _CALBEZA.AppLogin, "License Error: " + _License.LastErrorStr);
                _LicenseWasValid = false;
            }
            else
            {
                // Assigning LicenseToken also writes the value to the stored settings through its
                // setter.
                _SetupInfo.LicenseToken = _License.Token; // in case it was renewed by the LicenseTable lookup
                _LicenseWasValid = true;
                // A non-negative Id lets features be looked up by Id and then saved. Otherwise the
                // values stored by an earlier SaveLicenseInfo are loaded instead.
                if (_License.Id > -1)
                {
                    GetLicenseFeatures();
                    SaveLicenseInfo();
                }
                else
                {
                    try
                    {
                        _CALBEZA_LicenseValues lv = _License.LoadLicenseValues();
                        // The casts assume the stored order and types. If any line throws, the
                        // values assigned before it are kept and the remaining fields keep their
                        // earlier values.
                        _LicensedFolders = (int)lv.FeatureList[_LICENSE_FOLDERS_FEATURE_NBR];
                        _LicensedAuthors = (int)lv.FeatureList[_LICENSE_AUTHORS_FEATURE_NBR];
                        _LicenseAllowSubdirs = (bool)lv.FeatureList[_LICENSE_SUBDIRS_FEATURE_NBR];
                        _LicenseAllowPlugin = (bool)lv.FeatureList[_LICENSE_PLUGIN_FEATURE_NBR];
                    }
                    catch (Exception )
                    {
                    }
                }
            }

            if (_License.Valid)
                _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.License, _CALBEZA.AppLogin, "License valid.");
            else
                _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.License, _CALBEZA.AppLogin, "License not valid.");

            // Watchers are created only on the first call for this instance, so a licence change
            // later in the loop does not add or remove watchers.
            if (watcherArray == null)
            {
                // Sized for every configured folder, but only the first _LicensedFolders entries
                // get a watcher. For example, 5 folders with a licence for 2 fill entries 0 and 1,
                // and entries 2 to 4 stay null.
                watcherArray = new FileSystemWatcher[_SetupInfo.FolderList.Count];

                for (cnt = 0; (cnt < _SetupInfo.FolderList.Count) && (cnt < _LicensedFolders); cnt++)
                {
                    try
                    {
                        watcherArray[cnt] = new FileSystemWatcher();
                        watcherArray[cnt].Path = _SetupInfo.FolderList[cnt].Folder;
                        // Without the subdirectory feature, the watcher keeps its default of
                        // watching only the top folder.
                        if (_LicenseAllowSubdirs)
                        {
                            watcherArray[cnt].IncludeSubdirectories = _SetupInfo.FolderList[cnt].IncludeSubDirs;
                        }
                        watcherArray[cnt].Filter = _SetupInfo.FolderList[cnt].FilenameMask;
                        // All three change types go to the same handler. ProcessFile acts only on
                        // Created.
                        watcherArray[cnt].Changed += new FileSystemEventHandler(OnChanged);
                        watcherArray[cnt].Created += new FileSystemEventHandler(OnChanged);
                        watcherArray[cnt].Deleted += new FileSystemEventHandler(OnChanged);
                        // Events are enabled after the handlers are attached, so no file goes
                        // unreported in between.
                        watcherArray[cnt].EnableRaisingEvents = true;
                        _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, "Monitoring " + _SetupInfo.FolderList[cnt].Folder);
                    }
                    catch (Exception ex)
                    {
                        // A failure for one folder, such as a path that does not exist, is logged,
                        // and the loop goes on to the next folder.
                        _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.Exception, _CALBEZA.AppLogin, "Startup Exception! " + ex.Message);
                    }
                }

                // Limits the pool to 4 worker and 8 I/O threads, which bounds how many ProcessFile
                // calls run at once; the pool refuses fewer threads than processors, so no fewer.
                ThreadPool.SetMaxThreads(Math.Max(4, Environment.ProcessorCount), Math.Max(8, Environment.ProcessorCount));
            }

            // Remembers that "Paused" was logged, so "Resumed" is logged just once after the pause
            // clears.
            bool logged_out = false;
            int delay = 10000;

            while (_StopPending == false)
            {
                // While a pause is pending, each pass of the loop logs "Paused" again.
                if (_PausePending)
                {
                    _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.General, _LoggedInUser, "Paused");
                    logged_out = true;
                }
                else
                {
                    if (logged_out)
                    {
                        _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.General, _LoggedInUser, "Resumed");
                        logged_out = false;
                    }
                }

                // The licence is revalidated on every pass, and the result chooses the wait before
                // the next pass.
                if (_License.Validate() != _CALBEZA_License.ResultCode.OK)
                {
                    if (_LicenseWasValid)
                    {
                        _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.License, _CALBEZA.AppLogin, _License.Server + ": " + _License.LastErrorStr);
                    }
                    // 60 s before the next recheck after a failure, 900 s (15 min) after a
                    // success. The wait is slept a second at a time, so a stop request ends it.
                    delay = 60000;
                    _LicenseWasValid = false;
                }
                else
                {
                    // The token is copied back, and that assignment writes it to the settings.
                    // Feature limits are then refreshed and saved on every successful pass.
                    _SetupInfo.LicenseToken = _License.Token; // in case it was renewed by the LicenseTable lookup

                    GetLicenseFeatures();
                    SaveLicenseInfo();

                    _LicenseWasValid = true;
                    delay = 900000;
                }

                // For example, a 60000 ms delay is up to 60 sleeps of one second each, with
                // _StopPending checked before each sleep.
                for (int waited = 0; (waited < delay) && (_StopPending == false); waited += 1000)
                {
                    Thread.Sleep(1000);
                }

            }

            // Reached only after RequestStop sets _StopPending.
            _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.AppStopped, _LoggedInUser);
        }


        /// <summary>
        /// Persists the current token and feature limits so the Id &lt; 0 path in DoProcessing can
        /// restore them later.
        /// </summary>
        private void SaveLicenseInfo()
        {
            _SetupInfo.LicenseToken = _License.Token;
            _CALBEZA_LicenseValues licValues = new _CALBEZA_LicenseValues(_License.Key);
            licValues.Token = _License.Token;
            licValues.AppId = (int)_ThisApp;
            licValues.Id = _License.Id;
            // The Add order must match the _LICENSE_*_FEATURE_NBR indexes, because the load path
            // reads these entries by position.
            licValues.FeatureList.Add(_LicensedFolders);
            licValues.FeatureList.Add(_LicensedAuthors);
            licValues.FeatureList.Add(_LicenseAllowSubdirs);
            licValues.FeatureList.Add(_LicenseAllowPlugin);
            try
            {
                // A failed save is ignored, and the limits in memory stay as they are.
                _License.SaveLicenseValues(licValues);
            }
            catch (Exception )
            {

            }
        }

        /// <summary>
        /// Each lookup passes the current field value as its default, so a feature that cannot be
        /// found leaves that limit unchanged.
        /// </summary>
        private void GetLicenseFeatures()
        {
            // read featurelist for folder, author, subdirectory and plugin limits
            _LicensedFolders = (int)_License.GetLicenseFeature(_License.Id, _LICENSE_FOLDERS_FEATURE_NBR, _LicensedFolders);
            _LicensedAuthors = (int)_License.GetLicenseFeature(_License.Id, _LICENSE_AUTHORS_FEATURE_NBR, _LicensedAuthors);
            _LicenseAllowSubdirs = (bool)_License.GetLicenseFeature(_License.Id, _LICENSE_SUBDIRS_FEATURE_NBR, _LicenseAllowSubdirs);
            _LicenseAllowPlugin = (bool)_License.GetLicenseFeature(_License.Id, _LICENSE_PLUGIN_FEATURE_NBR, _LicenseAllowPlugin);
        }


        /// <summary>
        /// Runs on the watcher's event thread for Changed, Created and Deleted. All the work is
        /// queued to the pool.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            // By queueing events to separate tasks, the event handler will return as soon as possible to the OS, so the OS will not drop/miss any events.

            // handle this event asynchronously; an exception left to a pool thread would end the
            // service, so it is logged here.
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    ProcessFile(e, _SetupInfo);
                }
                catch (Exception ex)
                {
                    _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.Exception, _CALBEZA.AppLogin, "<" + e.Name + "> Exception! " + ex.Message);
                }
            });
        }


        /// <summary>
        /// Handles only Created events. In order, it checks the unlicensed quota, fills the
        /// templates, applies the author limit, resolves the recipient and sends. Any of the early
        /// returns logs why no mail was sent.
        /// </summary>
        private void ProcessFile(FileSystemEventArgs e, _lorriNoSetup setupInfo)
        {
            if (e.ChangeType == WatcherChangeTypes.Created)
            {
                // The counter is raised before the licence check, so it counts files that were
                // refused too.
                _NotificationCount++;
                // Example: with an invalid licence, the third created file makes the counter 3,
                // which is more than 2. That file and every later one is logged and skipped.
                if ((_License.Valid == false) && (_NotificationCount > _MaxUnlicensedNotifications))
                {
                    _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, "<" + e.Name + "> License required for additional notifications.");
                    return;
                }

                // A 100 ms wait before the new file is opened for its metadata.
                Thread.Sleep(100);
                string author = "";
                // Template placeholders: %lf% becomes a newline, %f% becomes e.Name (the path
                // relative to the watched folder), and %F% becomes the full path.
                string subject = _SetupInfo.EmailValues.Subject;
                subject = subject.Replace("%lf%", "\n");
                subject = subject.Replace("%f%", e.Name);
                subject = subject.Replace("%F%", e.FullPath);
                string body = _SetupInfo.EmailValues.Body;
                body = body.Replace("%lf%", "\n");
                body = body.Replace("%f%", e.Name);
                body = body.Replace("%F%", e.FullPath);

                // The extension is lowercased, so ".XML" and ".Dss" are handled like their
                // lowercase forms.
                string fileextension = Path.GetExtension(e.Name).ToLower();
                // Descriptor formats are tried in this order, and the first match wins. An .xml
                // file that matches none of them keeps an empty author and its format placeholders
                // unreplaced.
                if (fileextension.Equals(".xml"))
                {
                    if (_CALBEZA_PhilipsXmlFile.IsDescriptor(e.FullPath))
                    {
                        _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, "Philips Descriptor");
                        _CALBEZA_PhilipsXmlFile descriptor = new _CALBEZA_PhilipsXmlFile(e.FullPath);
                        {
                            author = descriptor.AuthorId;
                            DoPhilipsMetadataSubstitutions(ref body, ref subject, descriptor);
                        }
                    }
                    else if (_CALBEZA_DWxXmlFile.IsDescriptor(e.FullPath))
                    {
                        _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, "Dataworxs Descriptor");
                        _CALBEZA_DWxXmlFile descriptor = new _CALBEZA_DWxXmlFile(e.FullPath);
                        {
                            author = descriptor.AuthorId;
                            DoDwxMetadataSubstitutions(ref body, ref subject, descriptor);
                        }
                    }
                    else if (_CALBEZA_Descriptor.IsDescriptor(e.FullPath))
                    {
                        _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, "CALBEZA Descriptor");
                        _CALBEZA_Descriptor descriptor = new _CALBEZA_Descriptor(e.FullPath);
                        {
                            author = descriptor.Author.Id;
                            Do2rcMetadataSubstitutions(ref body, ref subject, descriptor);
                        }
                    }
                }
                else if ((fileextension.Equals(".dss")) || (fileextension.Equals(".ds2")))
                {
                    // A .dss or .ds2 file that is not Valid adds nothing, so its %DSS:...%
                    // placeholders stay in the text.
                    _CALBEZA_DssFile dss = new _CALBEZA_DssFile(e.FullPath);
                    if (dss.Valid)
                    {
                        author = dss.Id;
                        subject = subject.Replace("%DSS:JobNbr%", dss.JobNumber.ToString());
                        body = body.Replace("%DSS:JobNbr%", dss.JobNumber.ToString());
                        subject = subject.Replace("%DSS:WorkType%", dss.WorkType);
                        body = body.Replace("%DSS:WorkType%", dss.WorkType);
                        subject = subject.Replace("%DSS:Length%", dss.LengthStr);
                        body = body.Replace("%DSS:Length%", dss.LengthStr);
                    }
                }

                // these will do nothing if they weren't found in the file
                subject = subject.Replace("%ai%", author);
                // Runs after the format branches, so %ai% also picks up the author read from a
                // descriptor or dictation file.
                body = body.Replace("%ai%", author);

                // Check that this author is okay to send
                if (IsAuthorOkay(author) == false)
                {
                    _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, "<" + e.Name + "> This author exceeds the licensed maximum. No notification sent. <" + author + ">");
                    return;
                }


                // A new EmailValues built from the stored settings receives this file's own
                // subject, body and recipient.
                EmailValues emailValues = new EmailValues(setupInfo.EmailValues);
                emailValues.Subject = subject;
                emailValues.Body = body;

                // Now determine whether there is an email notify address associated with the folder where this file is located
                emailValues.ToAddress = GetNotifyAddressForFolder(System.IO.Path.GetDirectoryName(e.FullPath), e.Name, author, _SetupInfo.EmailValues.ToAddress);
                // An empty recipient, whether from the folder, the plug-in or the default, means
                // no mail. The event is only logged.
                if (emailValues.ToAddress.Length == 0)
                {
                    _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, "<" + e.Name + "> No notification email address defined. Author: " + author);
                    return;
                }

                // "Notification sent" is logged before Send runs. A failed send adds a second
                // "Email error!" line.
                _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, "<" + e.Name + "> Notification sent to <" + emailValues.ToAddress + ">. Author: " + author);
                _CALBEZA_Email email = new _CALBEZA_Email(emailValues);
                if (email.Send() != _CALBEZA_Email.ResultCode.OK)
                {
                    _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, "Email error! " + email.LastResultStr);
                }
            }

        }

        /// <summary>
        /// An empty author always passes and does not use a slot. Example with a limit of 2: A and
        /// B are accepted, C is refused, and A is accepted again.
        /// </summary>
        private bool IsAuthorOkay(string author)
        {
            if (author.Length == 0)
            {
                return (true);
            }

            bool found = false;
            foreach (string a in _AuthorList)
            {
                if (a.Equals(author))
                {
                    found = true;
                    break;
                }
            }

            if (found)
            {
                return (true);
            }

            if (_AuthorList.Count < _LicensedAuthors)
            {
                _AuthorList.Add(author);
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// For each metadata item, replaces "%Philips:Name%" with its value in both strings; the
        /// caller passes the body first and the subject second.
        /// </summary>
        private void DoPhilipsMetadataSubstitutions(ref string str1, ref string str2, _CALBEZA_PhilipsXmlFile descriptor)
        {
            foreach (_CALBEZA_Metadata m in descriptor.MetaDataList)
            {
                str1 = str1.Replace("%Philips:" + m.Name + "%", m.Value);
                str2 = str2.Replace("%Philips:" + m.Name + "%", m.Value);
            }
        }
        /// <summary>
        /// The same substitution as the Philips variant, for placeholders of the form "%Dwx:Name%".
        /// </summary>
        private void DoDwxMetadataSubstitutions(ref string str1, ref string str2, _CALBEZA_DWxXmlFile descriptor)
        {
            foreach (_CALBEZA_Metadata m in descriptor.MetaDataList)
            {
                str1 = str1.Replace("%Dwx:" + m.Name + "%", m.Value);
                str2 = str2.Replace("%Dwx:" + m.Name + "%", m.Value);
            }
        }
        /// <summary>
        /// The same substitution again, for placeholders of the form "%CALBEZA:Name%".
        /// </summary>
        private void Do2rcMetadataSubstitutions(ref string str1, ref string str2, _CALBEZA_Descriptor descriptor)
        {
            foreach (_CALBEZA_Metadata m in descriptor.MetaDataList)
            {
                str1 = str1.Replace("%CALBEZA:" + m.Name + "%", m.Value);
                str2 = str2.Replace("%CALBEZA:" + m.Name + "%", m.Value);
            }
        }

        /// <summary>
        /// Compares folder paths case-insensitively, and a trailing separator in the configured
        /// folder stops it matching; a file in a subfolder matches a folder watched with its
        /// subdirectories. A plug-in returning a non-empty string overrides the folder
        /// address. An empty result, a missing method or an exception falls back to the folder's
        /// NotifyEmailAddress; an empty value there means no mail is sent.
        /// </summary>
        private string GetNotifyAddressForFolder(string targetFolder, string filename, string authorId, string defaultAddress)
        {
            // Folders are checked in list order, and the first match decides the result, even when
            // its NotifyEmailAddress is empty.
            foreach (_CALBEZA_FolderMonitor m in _SetupInfo.FolderList)
            {
                // Example: a configured folder "C:\In" matches a target of "c:\in", and matches
                // "c:\in\sub" only when subdirectories are allowed by both the licence and the
                // folder entry.
                if (m.Folder.ToLower().Equals(targetFolder.ToLower())
                    || (_LicenseAllowSubdirs && m.IncludeSubDirs && targetFolder.ToLower().StartsWith(m.Folder.ToLower() + Path.DirectorySeparatorChar)))
                {
                    // The plug-in is tried only when a DLL path is set, the licence allows
                    // plug-ins, and the file exists.
                    if ((m.PluginDll.Length > 0) && (_LicenseAllowPlugin) && (System.IO.File.Exists(m.PluginDll)))
                    {
                        _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.Debug, _CALBEZA.AppLogin, "Calling Plugin: " + m.PluginDll);
                        try
                        {
                            Assembly controlAssembly = Assembly.LoadFrom(m.PluginDll);
                            if (controlAssembly != null)

                            {
                                // The type and method are found by name. The constructor receives
                                // the application's data folder, and the method receives the
                                // target folder, the file name and the author id.
                                Type newForm = controlAssembly.GetType("_CALBEZA_Software.NotificationPlugin");
                                MethodInfo method = newForm.GetMethod("GetNotifyEmail");
                                if (method != null)
                                {
                                    Object obj = Activator.CreateInstance(newForm, new Object[] { Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\CALBEZA Software\\Notification Assistant" });
                                    Object ret = method.Invoke(obj, new Object[] { targetFolder, filename, authorId });
                                    _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.Debug, _CALBEZA.AppLogin, "Plugin returned: " + ret);
                                    if (ret.ToString().Length > 0)
                                    {
                                        return (ret.ToString());
                                    }
                                }
                                else
                                {
                                    _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.Debug, _CALBEZA.AppLogin, "Plugin error! Method GetNotifyEmail() not found.");
                                }
                            }
                            else
                            {
                                _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.Debug, _CALBEZA.AppLogin, "Error loading plugin!");
                            }
                        }
                        catch (Exception ex)
                        {
                            _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.Exception, _CALBEZA.AppLogin, "Plugin Exception! " + ex.Message);
                        }

                    }
                    return (m.NotifyEmailAddress);
                }
            }
            // No folder matched, so the caller's default (the EmailToAddress setting) is used.
            return (defaultAddress);

        }

    }
}
