/*
 * Runs a tray notifier that watches configured folders and, for each newly created file, fills in
 * a subject and body template, shows a balloon, lights any enabled alert lights and emails a
 * per-folder address. Loading reads the setup file, validates the license and restores window
 * placement, then a short one-shot startup timer starts the periodic license timer and, if
 * configured, the watchers. Watcher events are queued to pool threads that run ProcessFile, which
 * reads license-derived fields set on the UI thread and reports back through LogWorkerEvent.
 * License results set the folder, author, subdirectory and plugin limits that DoStart,
 * IsAuthorOkay and GetNotifyAddressForFolder enforce.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Threading;
using System.IO;
using System.IO.Ports;

namespace _CALBEZA_Software
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Shared helper used for app registration, the event log and the login name; RegisterApp
		/// is called on it in Form1_Load before any Log call.
		/// </summary>
		_CALBEZA _CALBEZA = new _CALBEZA();

        /// <summary>
        /// Created in Form1_Load; every timer tick, menu handler and worker reads it afterwards, so
        /// none of them may run before loading finishes.
        /// </summary>
        private _CALBEZA_License _License;
        /// <summary>
        /// Remembers the previous validation result so the periodic check shows its error dialog
        /// only when a valid license turns invalid, not on every failed retry.
        /// </summary>
        private bool _LicenseWasValid = true;
        /// <summary>
        /// Unlicensed runs allow this many created files to go through ProcessFile; with 2, the
        /// third file is refused.
        /// </summary>
        private const int _MaxUnlicensedNotifications = 2;
        /// <summary>
        /// Limits default to one folder, one author, no subdirectories and no plugin, and stay so
        /// when no license feature can be read.
        /// </summary>
        private int _LicensedFolders = 1;
        private int _LicensedAuthors = 1;
        /// <summary>
        /// Positions in the saved license feature list; they must match the order in which
        /// SaveLicenseInfo adds the four values, or the casts in Form1_Load read the wrong entry.
        /// </summary>
        private const int _LICENSE_FOLDERS_FEATURE_NBR = 0;
        private const int _LICENSE_AUTHORS_FEATURE_NBR = 1;
        private const int _LICENSE_SUBDIRS_FEATURE_NBR = 2;
        private bool _LicenseAllowSubdirs = false;
        private const int _LICENSE_PLUGIN_FEATURE_NBR = 3;
        private bool _LicenseAllowPlugin = false;

        /// <summary>
        /// Setup data read from an XML file under the common application data folder; it supplies
        /// folders, templates, device settings and the license key.
        /// </summary>
        private _lorriNoSetup _SetupInfo;
        /// <summary>
        /// Distinct author ids seen since start-up; it is held only in memory, so the author limit
        /// restarts with each run.
        /// </summary>
        private List<string> _AuthorList = new List<string>();

        /// <summary>
        /// Each stays null unless its device is enabled in setup, and every use checks for null
        /// first.
        /// </summary>
        private _CALBEZA_fitStatUSB Led;
        private _CALBEZA_BlinkStick Blink;

        _CALBEZA.AppCode _ThisApp = _CALBEZA.AppCode.NotificationAssistant;
        string _ThisAppStr = "ObviZa";
        /// <summary>
        /// Stays empty; it is only passed to the start and stop log entries, while AppLogin carries
        /// the real name.
        /// </summary>
        string _LoggedInUser = "";

        /// <summary>
        /// Created once by DoStart; its length is the configured folder count, but only the
        /// licensed number of entries are filled.
        /// </summary>
        private FileSystemWatcher[] watcherArray;

		/// <summary>
		/// Counts each created-file event, including those later refused for license, author or
		/// address reasons.
		/// </summary>
		private uint _NotificationCount;

        public Form1()
		{
			InitializeComponent();
        }

		private void Form1_Load(object sender, EventArgs e)
		{
			// Registration comes first so the log calls below are attributed to this app.
			_CALBEZA.RegisterApp(_ThisApp, _ThisAppStr);

			string commonApplicationPath = Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData );
			// Reads the setup file at once; every later step depends on its values.
			_SetupInfo = new _lorriNoSetup( commonApplicationPath + "\\CALBEZA Software\\ObviZa\\lorriNo.xml" );
			_SetupInfo.ReadDb();

			_CALBEZA.Log( _ThisApp, _CALBEZA.EventCode.AppStarted, _LoggedInUser, "" );

			// Get login name from settings file. Usually because the app is
			// being run as a service under a different login name.
			_CALBEZA.AppLogin = _LoggedInUser;
			// A saved LoginName setting overrides the login; a missing or non-string setting
			// throws and is ignored, and an empty result falls back to the OS user name.
			_CALBEZA.AppLogin = "";
			try
			{
				_CALBEZA.AppLogin = (string)_CALBEZA_Software.Properties.Settings.Default[ "LoginName" ];
			}
			catch( Exception ) {}
			if( _CALBEZA.AppLogin.Length == 0 )
			{
				_CALBEZA.AppLogin = Environment.UserName;
			}

			_CALBEZA.Log( _ThisApp, _CALBEZA.EventCode.Login, _CALBEZA.AppLogin, "Login" );

			// Prompts only when no key is stored; cancelling leaves the key empty and validation
			// below then fails, giving an unlicensed run.
			if( _SetupInfo.LicenseKey.Length == 0 )
			{
				FormLicense formLicense = new FormLicense();
				formLicense.StartPosition = FormStartPosition.CenterScreen;
				formLicense.Message = "If you have been provided with a license key, enter it here.";
				DialogResult result = formLicense.ShowDialog();
				if( result == DialogResult.OK )
				{
					_SetupInfo.UpdateLicenseKey( formLicense.LicenseKey );
				}
			}

			// The license is checked against this app code and the form's product version, using
			// the stored key, server and token.
			_License = new _CALBEZA_License( (int)_ThisApp, this.ProductVersion.ToString() );

			_License.Key		= _SetupInfo.LicenseKey;
			_License.Server		= _SetupInfo.LicenseServer;
			_License.Token		= _SetupInfo.LicenseToken;

			if( _License.Validate() != _CALBEZA_License.ResultCode.OK )
			{
				MessageBox.Show( _License.LastErrorStr+"\n\nServer: "+_License.Server, "License Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
				this.Text = "CALBEZA Software - "+_ThisAppStr+" [Unlicensed]";
				_LicenseWasValid = false;
			}
			else
			{
				this.Text = "CALBEZA Software - "+_ThisAppStr;
				_LicenseWasValid = true;

				// An id above -1 lets the features be fetched fresh and saved for later; otherwise
				// the last saved values are read by position, and any failure there keeps the
				// defaults.
				if( _License.Id > -1 )
				{
					GetLicenseFeatures();
					SaveLicenseInfo();
				}
				else
				{
                    // Get last seen features from offline license file
                    try
                    {
                        _CALBEZA_LicenseValues values = _License.LoadLicenseValues();
                        _LicensedFolders				= (int)values.FeatureList[ _LICENSE_FOLDERS_FEATURE_NBR ];
                        _LicensedAuthors				= (int)values.FeatureList[ _LICENSE_AUTHORS_FEATURE_NBR ];
                        _LicenseAllowSubdirs		= (bool)values.FeatureList[ _LICENSE_SUBDIRS_FEATURE_NBR ];
                        _LicenseAllowPlugin			= (bool)values.FeatureList[ _LICENSE_PLUGIN_FEATURE_NBR ];
                    }
                    catch( Exception) {}
				}
			}

			// Read from the license itself rather than _LicenseWasValid, so the trial notice
			// matches what ProcessFile enforces.
			if( !_License.Valid )
			{
				richTextBox1.AppendText( DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + ": Unlicensed trial. " +_MaxUnlicensedNotifications.ToString()+ " notifications permitted." + Environment.NewLine );
			}

			// Negative saved coordinates and zero sizes are skipped; a missing setting throws and
			// skips the remaining placement steps.
			try
			{
				if( (int)_CALBEZA_Software.Properties.Settings.Default[ "MainX" ] >= 0
					&& (int)_CALBEZA_Software.Properties.Settings.Default[ "MainY" ] >= 0 )
				{
                    this.DesktopLocation = new Point( (int)_CALBEZA_Software.Properties.Settings.Default[ "MainX" ], (int)_CALBEZA_Software.Properties.Settings.Default[ "MainY" ] );
 				}
				
				if( (int)_CALBEZA_Software.Properties.Settings.Default[ "MainWidth" ] > 0 )
				{
					this.Width = (int)_CALBEZA_Software.Properties.Settings.Default[ "MainWidth" ];
				}

				if( (int)_CALBEZA_Software.Properties.Settings.Default[ "MainHeight" ] > 0 )
				{
					this.Height = (int)_CALBEZA_Software.Properties.Settings.Default[ "MainHeight" ];
				}
			}
			catch( Exception) {}

			// The serial light is opened at 9600 baud, 8 data bits, no parity and one stop bit,
			// then switched off so it starts dark.
			if( _SetupInfo.fitStatEnabled )
			{
				Led = new _CALBEZA_fitStatUSB();
				Led.Initialize( _SetupInfo.fitStatComPort, 9600, Parity.None, 8, StopBits.One );
				Led.TurnOff();
			}
			// The second light is pulsed once and switched off as a start-up check; a failure
			// shows a warning but leaves the object in place for later alerts.
			if( _SetupInfo.BlinkStickEnabled )
			{
				Blink = new _CALBEZA_BlinkStick();

				try
				{
					Blink.Enable( true );
					Blink.Pulse( "#0000ff", 1, 1000, 50 );
					Blink.TurnOff();
				}
				catch( Exception ea )
				{
					MessageBox.Show( "Exception!\n\n"+ea.Message, "BlinkStick Initialization", MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
				}
			}

			// With neither light enabled the LED menu has nothing to act on, so it is hidden.
			if( !_SetupInfo.fitStatEnabled
				&& !_SetupInfo.BlinkStickEnabled )
			{
				lEDToolStripMenuItem.Visible = false;
			}

			notifyIcon1.Text = _ThisAppStr;
			// Clicking a notification balloon clears both alert lights.
			notifyIcon1.BalloonTipClicked += new EventHandler( NotifyIcon1_BalloonTipClicked );

			// Processing is deferred 200 ms so the form can finish loading and appear before
			// watchers start.
			timerStartup.Interval = 200;
			timerStartup.Enabled = true;
			timerStartup.Start();
		}

		void NotifyIcon1_BalloonTipClicked( object sender, EventArgs e )
		{
			if( Led != null ) Led.TurnOff();
			if( Blink != null ) Blink.TurnOff();
		}

		private void Form1_FormClosing( object sender, FormClosingEventArgs e )
		{
			// Logged with the empty _LoggedInUser, matching the start entry.
			_CALBEZA.Log( _ThisApp, _CALBEZA.EventCode.AppStopped, _LoggedInUser, "" );
		}

		private void GetLicenseFeatures()
		{
			// Each current value is passed in as the default, so a feature the server does not
			// return keeps its present setting.
			_LicensedFolders			= _License.GetLicenseFeature( _License.Id, _LICENSE_FOLDERS_FEATURE_NBR, _LicensedFolders );
			_LicensedAuthors			= _License.GetLicenseFeature( _License.Id, _LICENSE_AUTHORS_FEATURE_NBR, _LicensedAuthors );
			_LicenseAllowSubdirs		= _License.GetLicenseFeature( _License.Id, _LICENSE_SUBDIRS_FEATURE_NBR, _LicenseAllowSubdirs );
			_LicenseAllowPlugin			= _License.GetLicenseFeature( _License.Id, _LICENSE_PLUGIN_FEATURE_NBR, _LicenseAllowPlugin );
		}

		private void exitToolStripMenuItem_Click( object sender, EventArgs e )
		{
			Close();
		}

		private void timerStartup_Tick( object sender, EventArgs e )
		{
			// Stopped first so the start-up work runs only once.
			this.timerStartup.Stop();

			// 900 × 1000 ms gives a 15-minute recheck when licensed; unlicensed runs retry every
			// 60 s so a newly valid license is picked up sooner.
			if( _License.Valid )
			{
				this.timerLicense.Interval = 900 * 1000;	// 15 minutes
			}
			else
			{
				this.timerLicense.Interval = 60 * 1000;		// 60 seconds
			}

			this.timerLicense.Enabled = true;
			this.timerLicense.Start();

			// Either starts the watchers now or tells the user how to start them by hand.
			if( _SetupInfo.StartProcessingOnStartup )
			{
				DoStart();
			}
			else
			{
				richTextBox1.AppendText( DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + ": Choose \"File > Start\" to start processing." + Environment.NewLine );
			}
		}

		private void DoStart()
		{
			// Disabling Start keeps a second click from re-entering; the null check below also
			// makes watcher creation happen only once.
			this.startToolStripMenuItem.Enabled = false;

			if (this.watcherArray == null)
			{
                this.watcherArray = new FileSystemWatcher[_SetupInfo.FolderList.Count];
                // Both bounds apply: with five folders and two licensed, only the first two are
                // watched and the other three slots stay null.
                for (int n = 0; n < _SetupInfo.FolderList.Count && n < _LicensedFolders; n++)
				{
					// Each folder has its own try, so a bad path or mask is reported and the
					// remaining folders are still set up.
					try
					{
                        this.watcherArray[n] = new FileSystemWatcher();
                        this.watcherArray[n].Path = _SetupInfo.FolderList[n].Folder;

						// Without the subdirectory feature the watcher keeps its default and sees
						// only the folder itself.
						if( _LicenseAllowSubdirs )
						{
                            this.watcherArray[n].IncludeSubdirectories = _SetupInfo.FolderList[n].IncludeSubDirs;
						}

                        this.watcherArray[n].Filter = _SetupInfo.FolderList[n].FilenameMask;

						// Changed and deleted events are also routed to OnChanged, but ProcessFile
						// acts only on creations.
						this.watcherArray[n].Changed += new FileSystemEventHandler( OnChanged );
						this.watcherArray[n].Created += new FileSystemEventHandler( OnChanged );
                        this.watcherArray[n].Deleted += new FileSystemEventHandler(OnChanged);
                        this.watcherArray[n].EnableRaisingEvents = true;

						richTextBox1.AppendText( DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + ": Monitoring " + _SetupInfo.FolderList[n].Folder + Environment.NewLine );
						richTextBox1.SelectionStart = richTextBox1.Text.Length;
						richTextBox1.ScrollToCaret();
					}
					catch( Exception ea )
					{
						richTextBox1.AppendText( DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + ": Startup Exception! " + ea.Message + Environment.NewLine );
						richTextBox1.SelectionStart = richTextBox1.Text.Length;
						richTextBox1.ScrollToCaret();
					}
				}

				// Caps the pool that OnChanged queues files to, which limits how many files are
				// processed at once; the pool refuses a cap below the processor count.
				ThreadPool.SetMaxThreads( Math.Max( 4, Environment.ProcessorCount ), Math.Max( 8, Environment.ProcessorCount ) );
			}

			#region Minimize window on startup if appropriate.
			// The window hides only when licensed, so an unlicensed run stays visible with its
			// trial notices.
			if( _SetupInfo.HideOnStartup && _License.Valid )
			{
				this.WindowState = FormWindowState.Minimized;
				this.Hide();
			}
			#endregion
		}

		private void timerLicense_Tick( object sender, EventArgs e )
		{
			// The timer stays stopped while validating and while any dialog is open, so ticks
			// cannot overlap; it is restarted at the end with the interval chosen here.
			this.timerLicense.Stop();

			// On failure the title is marked unlicensed and checks repeat every 60 s; the dialog
			// and log entry appear only on the first failure after a valid state.
			if( _License.Validate() != _CALBEZA_License.ResultCode.OK )
			{
				if( _LicenseWasValid )
				{
					MessageBox.Show( "License error!\n\n" + _License.LastErrorStr, "License Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
					_CALBEZA.Log( _ThisApp, _CALBEZA.EventCode.License, _CALBEZA.AppLogin, _License.Server+": "+_License.LastErrorStr );
				}
				this.Text = "CALBEZA Software - "+_ThisAppStr+" [Unlicensed]";
				this.timerLicense.Interval = 60 * 1000;		// 60 seconds
				_LicenseWasValid = false;
			}
			else
			{
				this.Text = "CALBEZA Software - "+_ThisAppStr;
				// A successful check refreshes the features and saves them, keeping the offline
				// copy current.
				GetLicenseFeatures();
				SaveLicenseInfo();

				_LicenseWasValid = true;
				this.timerLicense.Interval = 900 * 1000;	// 15 minutes
			}

			this.timerLicense.Start();
		}

		private void SaveLicenseInfo()
		{
			// The token goes back into the setup data as well as the saved values.
			_SetupInfo.LicenseToken		= _License.Token;

			// Save license info locally to preserve offline.
			_CALBEZA_LicenseValues values	= new _CALBEZA_LicenseValues( _License.Key );
			// The four features are added in the order of the feature number constants, which
			// Form1_Load relies on when reading them back.
			values.Token				= _License.Token;
			values.AppId				= (int)_ThisApp;
			values.Id					= _License.Id;
			values.FeatureList.Add( (int)_LicensedFolders );
			values.FeatureList.Add( (int)_LicensedAuthors );
			values.FeatureList.Add( (bool)_LicenseAllowSubdirs );
			values.FeatureList.Add( (bool)_LicenseAllowPlugin );

			try
			{
				// A save failure is ignored; the next successful check tries again.
				_License.SaveLicenseValues( values );
			}
			catch( System.Exception ) {}
		}

		private void ImportWorker_OnEvent( object sender, NotificationEventArgs e )
		{
			// Shows the folder named by the event arguments in an information box.
			MessageBox.Show( e.Folder + " notification.", "Notification Event", MessageBoxButtons.OK, MessageBoxIcon.Information );
		}

		private void OnChanged( object source, FileSystemEventArgs e )
		{
			// An exception left to a pool thread would end the program, so it is logged here.
			ThreadPool.QueueUserWorkItem( delegate( object o )
			{
				try
				{
					ProcessFile( e, _SetupInfo );
				}
				catch( Exception ea )
				{
					LogWorkerEvent( "<"+e.Name+"> Exception! "+ea.Message );
				}
			} );
		}

		private void ProcessFile( FileSystemEventArgs e, _lorriNoSetup setupInfo )
		{
            // Creations only; the changed and deleted events also queued by OnChanged end here.
            WatcherChangeTypes changed = e.ChangeType;

            if (changed != WatcherChangeTypes.Created)
            {
                return;
            }

			// The counter rises before the license check, so with a limit of 2 the third and later
			// creations are logged and dropped.
			_NotificationCount++;
			if( !_License.Valid && _NotificationCount > _MaxUnlicensedNotifications )
			{
				LogWorkerEvent( "<"+e.Name+"> License required for additional notifications." );
				return;
			}

			// Waits 100 ms before the file is opened for its metadata.
			Thread.Sleep( 100 );

			string authorId	= "";
			string subject	= _SetupInfo.EmailValues.Subject;
			
			// Generic placeholders are replaced first: %lf% becomes a newline, %f% the file name
			// and %F% the full path, so "New %f%" for a.dss gives "New a.dss".
			subject			= subject.Replace( "%lf%", "\n" );
			subject			= subject.Replace( "%f%", e.Name );
			subject			= subject.Replace( "%F%", e.FullPath );

			string body	= _SetupInfo.EmailValues.Body;

			body		= body.Replace( "%lf%", "\n" );
			body		= body.Replace( "%f%", e.Name );
			body		= body.Replace( "%F%", e.FullPath );

			// The extension is compared in lower case, so ".XML" and ".DS2" match as well. An .xml
			// file is tested against the Philips, Dataworxs and CALBEZA descriptor formats in
			// that order, and only the first match is used; an xml file that matches none keeps an
			// empty author.
			string ext = Path.GetExtension( e.Name ).ToLower();
			if( ext.Equals( ".xml" ) )
			{
				if( _CALBEZA_PhilipsXmlFile.IsDescriptor( e.FullPath ) )
				{
					_CALBEZA.Log( _ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, "Philips Descriptor" );
					_CALBEZA_PhilipsXmlFile descriptor = new _CALBEZA_PhilipsXmlFile( e.FullPath );
					authorId = descriptor.AuthorId;

					DoPhilipsMetadataSubstitutions( ref body, ref subject, descriptor );
				}
				else if( _CALBEZA_DWxXmlFile.IsDescriptor( e.FullPath ) )
				{
					_CALBEZA.Log( _ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, "Dataworxs Descriptor" );
					_CALBEZA_DWxXmlFile descriptor = new _CALBEZA_DWxXmlFile( e.FullPath );
					authorId = descriptor.AuthorId;

					DoDwxMetadataSubstitutions( ref body, ref subject, descriptor );
				}
				else if( _CALBEZA_Descriptor.IsDescriptor( e.FullPath ) )
				{
					_CALBEZA.Log( _ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, "CALBEZA Descriptor" );
					_CALBEZA_Descriptor descriptor = new _CALBEZA_Descriptor( e.FullPath );
					authorId = descriptor.Author.Id;

					Do2rcMetadataSubstitutions( ref body, ref subject, descriptor );
				}
			}
			else if( ext.Equals( ".dss" ) || ext.Equals( ".ds2" ) )
			{
				// Job number, work type and length are substituted only when the file parses as
				// valid; otherwise its placeholders stay in the text and the author stays empty.
				_CALBEZA_DssFile dssFile = new _CALBEZA_DssFile( e.FullPath );
				if( dssFile.Valid )
				{
					authorId = dssFile.Id;
					subject = subject.Replace( "%DSS:JobNbr%", dssFile.JobNumber.ToString() );
					body = body.Replace( "%DSS:JobNbr%", dssFile.JobNumber.ToString() );
					subject = subject.Replace( "%DSS:WorkType%", dssFile.WorkType );
					body = body.Replace( "%DSS:WorkType%", dssFile.WorkType );
					subject = subject.Replace( "%DSS:Length%", dssFile.LengthStr );
					body = body.Replace( "%DSS:Length%", dssFile.LengthStr );
				}
			}

			// The author placeholder is replaced last because the author id is known only after
			// the format-specific parsing above.
			subject = subject.Replace( "%ai%", authorId );
			body	= body.Replace( "%ai%", authorId );

			// A balloon time of zero turns balloons off; the subject becomes the balloon title and
			// the body its text.
			if( _SetupInfo.BalloonTimeMs > 0 )
			{
				notifyIcon1.BalloonTipTitle = subject;
				notifyIcon1.BalloonTipText  = body;
				notifyIcon1.Visible = true;
				notifyIcon1.ShowBalloonTip( _SetupInfo.BalloonTimeMs );
			}

			// The balloon and lights fire before the author check, so an author over the limit
			// still alerts locally but gets no email.
			if( Led != null )
			{
				Led.Send( _SetupInfo.fitStatAlertString );
			}
			if( Blink != null )
			{
				Blink.SetColour( _SetupInfo.BlinkStickAlertString );
			}

			// An empty author id always passes, so files with no recognised author are never held
			// back by the author limit.
			if( !IsAuthorOkay( authorId ) )
			{
				LogWorkerEvent( "<"+e.Name+"> This author exceeds the licensed maximum. No notification sent. <"+authorId+">" );
				return;
			}

			// A copy of the configured email values is filled with this file's text, leaving the
			// shared setup values untouched for other workers.
			EmailValues emailValues = new EmailValues( setupInfo.EmailValues );
			emailValues.Subject = subject;
			emailValues.Body = body;
            // The address comes from the folder entry that matches the file's directory, or its
            // plugin, and falls back to the configured default address.
            emailValues.ToAddress = GetNotifyAddressForFolder( Path.GetDirectoryName( e.FullPath ), e.Name, authorId, _SetupInfo.EmailValues.ToAddress );
			// An empty address ends processing with a log entry and no email.
			if( emailValues.ToAddress.Length == 0 )
			{
				LogWorkerEvent( "<"+e.Name+"> No notification email address defined. Author: "+authorId );
				return;
			}
			LogWorkerEvent( "<"+e.Name+"> Notification sent to <"+emailValues.ToAddress+"> Author: "+authorId );

			// A send failure is logged with the mail object's last result text.
			_CALBEZA_Email oEmail = new _CALBEZA_Email( emailValues );
			if( oEmail.Send() != _CALBEZA_Email.ResultCode.OK )
			{
				LogWorkerEvent( "Email error! "+oEmail.LastResultStr );
			}
		}

		/// <summary>
		/// Admits an author if already seen or if room remains; with one licensed author, "A" is
		/// admitted and remembered, then "B" is refused while "A" keeps passing.
		/// </summary>
		private bool IsAuthorOkay( string author )
		{
			if( author.Length == 0 )
			{
				return( true );
			}

			bool found = false;
			foreach( string listItem in _AuthorList )
			{
				// The comparison is case-sensitive, so ids differing only in case count as
				// separate authors.
				if( listItem.Equals( author ) )
				{
					found = true;
					break;
				}
			}

			if( found )
			{
				return( true );
			}

			if( _AuthorList.Count < _LicensedAuthors )
			{
				_AuthorList.Add( author );
				return( true );
			}
			else
			{
				return( false );
			}
		}

		/// <summary>
		/// Each metadata item replaces its format-prefixed placeholder, %Prefix:Name%, in both
		/// strings; the callers pass the body as str1 and the subject as str2.
		/// </summary>
		private void DoPhilipsMetadataSubstitutions( ref string str1, ref string str2, _CALBEZA_PhilipsXmlFile descriptor )
		{
			foreach( _CALBEZA_Metadata metadataItem in descriptor.MetaDataList )
			{
				str1 = str1.Replace( "%Philips:"+metadataItem.Name+"%", metadataItem.Value );
				str2 = str2.Replace( "%Philips:"+metadataItem.Name+"%", metadataItem.Value );
			}
		}

		/// <summary>
		/// Same scheme as the first format, with this format's own prefix.
		/// </summary>
		private void DoDwxMetadataSubstitutions( ref string str1, ref string str2, _CALBEZA_DWxXmlFile descriptor )
		{
			foreach( _CALBEZA_Metadata metadataItem in descriptor.MetaDataList )
			{
				str1 = str1.Replace( "%Dwx:"+metadataItem.Name+"%", metadataItem.Value );
				str2 = str2.Replace( "%Dwx:"+metadataItem.Name+"%", metadataItem.Value );
			}
		}

		/// <summary>
		/// Same scheme again, for the third descriptor format's prefix.
		/// </summary>
		private void Do2rcMetadataSubstitutions( ref string str1, ref string str2, _CALBEZA_Descriptor descriptor )
		{
			foreach( _CALBEZA_Metadata metadataItem in descriptor.MetaDataList )
			{
				str1 = str1.Replace( "%CALBEZA:"+metadataItem.Name+"%", metadataItem.Value );
				str2 = str2.Replace( "%CALBEZA:"+metadataItem.Name+"%", metadataItem.Value );
			}
		}

        /// <summary>
        /// The folder is matched to the file's directory ignoring case. The first matching entry
        /// decides the result: a plugin may supply the address, but an empty answer, a missing
        /// method or an exception falls back to that entry's own address. A file in a subdirectory
        /// matches an entry watched with its subdirectories. The default address is used only when
        /// no entry matches.
        /// </summary>
        private string GetNotifyAddressForFolder(string targetFolder, string filename, string authorId, string defaultAddress)
        {
            foreach (_CALBEZA_FolderMonitor fmItem in _SetupInfo.FolderList)
            {
                // A separator is appended before the prefix test, so a folder C:\In covers
                // c:\in\sub but not C:\Inbox.
                if (fmItem.Folder.ToLower().Equals(targetFolder.ToLower())
                    || (_LicenseAllowSubdirs && fmItem.IncludeSubDirs && targetFolder.ToLower().StartsWith(fmItem.Folder.ToLower() + Path.DirectorySeparatorChar)))
                {
                    // The plugin is consulted only when one is named, the plugin feature is
                    // licensed and the file exists.
                    if (fmItem.PluginDll.Length > 0
                        && _LicenseAllowPlugin
                        && File.Exists(fmItem.PluginDll))
                    {
                        _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.Debug, _CALBEZA.AppLogin, "Calling Plugin: " + fmItem.PluginDll);
                        try
                        {
                            Assembly plugin = Assembly.LoadFrom(fmItem.PluginDll);
                            if (plugin != null)
                            {
                                // The plugin must expose the type
                                // _CALBEZA_Software.NotificationPlugin with a constructor that
                                // takes the app data folder and a GetNotifyEmail(folder, filename,
                                // authorId) method.
                                Type type = plugin.GetType("_CALBEZA_Software.NotificationPlugin");
                                MethodInfo methodInfo = type.GetMethod("GetNotifyEmail");
                                if (methodInfo != null)
                                {
                                    // A new instance is created for each call, with the app's
                                    // common data folder as its one constructor argument.
                                    var o = Activator.CreateInstance(type, new object[] { Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\CALBEZA Software\\" + _ThisAppStr });
                                    var retval = methodInfo.Invoke(o, new object[] { targetFolder, filename, authorId });
                                    _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.Debug, _CALBEZA.AppLogin, "Plugin returned: " + retval);
                                    // A null return throws here and is caught below, ending in the
                                    // entry's own address.
                                    if (retval.ToString().Length > 0)
                                    {
                                        return retval.ToString();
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
                        catch (System.Exception ea)
                        {
                            _CALBEZA.Log(_ThisApp, _CALBEZA.EventCode.Exception, _CALBEZA.AppLogin, "Plugin Exception! " + ea.Message);
                        }
                    }
                    // The first matching entry ends the search even when its address is empty.
                    return (fmItem.NotifyEmailAddress);
                }
            }
            return (defaultAddress);
        }

        private void LogWorkerEvent( string msg )
		{
			// Workers call this from pool threads; the call is re-posted to the UI thread without
			// waiting, and the posted call takes the lower path.
			if( richTextBox1.InvokeRequired )
			{
				this.BeginInvoke( new MethodInvoker(
					delegate()
					{
						LogWorkerEvent( msg );
					} ) );
				return;
			}

			// Each message goes to the event log and the on-screen log, which then scrolls to its
			// end.
			_CALBEZA.Log( _ThisApp, _CALBEZA.EventCode.General, _CALBEZA.AppLogin, msg );

			richTextBox1.AppendText( DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ) + ": " + msg + Environment.NewLine );
			richTextBox1.SelectionStart = richTextBox1.Text.Length;
			richTextBox1.ScrollToCaret();
		}

		private void startToolStripMenuItem_Click( object sender, EventArgs e )
		{
			DoStart();
		}

		private void setupToolStripMenuItem_Click( object sender, EventArgs e )
		{
			DoSetup();
		}

		private void DoSetup()
		{
			FormSetup setupDlg = new FormSetup();
			// The dialog gets the live setup object, so its changes reach later processing;
			// watchers already created keep their folders.
			setupDlg.Setup = _SetupInfo;
			setupDlg.ShowDialog();
		}

		private void viewEventLogToolStripMenuItem_Click( object sender, EventArgs e )
		{
			// The external tool is started with this app's numeric code after --app; a start
			// failure is reported with the path tried.
			String evmgrPathname = _SetupInfo.EventMgrPathname();
			int app = (int)_ThisApp;
			try
			{
				System.Diagnostics.Process.Start( evmgrPathname, "--app  "+app.ToString() );
			}
			catch( Exception ea )
			{
				MessageBox.Show( "Unable to execute Event Manager.\n\n"+evmgrPathname+"\n\n"+ea.Message, _ThisAppStr, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		private void aboutToolStripMenuItem_Click( object sender, EventArgs e )
		{
			// The dialog shows the key, validity and the four current limits, one per line.
			FormAbout aboutDlg = new FormAbout();
			aboutDlg.Company = "CALBEZA Software Solutions Inc.";
			aboutDlg.Product = _ThisAppStr;
			aboutDlg.Version = this.ProductVersion.ToString();
			aboutDlg.ShowLicenseInfo = true;
			aboutDlg.Key = _License.Key;
			aboutDlg.LicenseValid = _License.Valid;

			string str = "Maximum Folders: " + _LicensedFolders.ToString() + Environment.NewLine;
			str += "Maximum Authors: " + _LicensedAuthors.ToString() + Environment.NewLine;
			str += "Allow Subdirs: " + _LicenseAllowSubdirs.ToString() + Environment.NewLine;
			str += "Allow Plugin: " + _LicenseAllowPlugin.ToString();
			aboutDlg.Features = str;

			aboutDlg.ShowDialog();
		}

		private void userGuideToolStripMenuItem_Click( object sender, EventArgs e )
		{
			// Mono 6.8 on Linux can't shell-execute an address (it never reaches xdg-open), so the
			// address is handed to xdg-open directly there.
			if( Environment.OSVersion.Platform == PlatformID.Unix )
			{
				System.Diagnostics.Process.Start( "xdg-open", "https://www.docs.example/documents/obviza-user-guide-1-0.php" );
				return;
			}
			System.Diagnostics.Process.Start( "https://www.docs.example/documents/obviza-user-guide-1-0.php" );

		}

		private void settingManagerToolStripMenuItem_Click( object sender, EventArgs e )
		{
			// Started like the event manager, with the same app code argument and error report.
			String smPathname = _SetupInfo.SettingsMgrPathname();
			int app = (int)_ThisApp;
			try
			{
				System.Diagnostics.Process.Start( smPathname, "--app  " + app.ToString() );
			}
			catch( Exception ea )
			{
				MessageBox.Show( "Unable to execute Settings Manager.\n\n" + smPathname + "\n\n" + ea.Message, _ThisAppStr, MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		private void turnOffToolStripMenuItem_Click( object sender, EventArgs e )
		{
			// Same action as clicking a balloon: both lights off if present.
			if( Led != null ) Led.TurnOff();
			if( Blink != null ) Blink.TurnOff();
		}
	}
}
