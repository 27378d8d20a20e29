/*
 * Base class for the program tests. Each test gets its own temporary store folder, which is set as
 * the data folder of both ObviZa's and norvaRia's copy of _CALBEZA (norvaRia's through the extern
 * alias). It also gives helpers that write settings, read logged events, wait while pumping window
 * messages, answer modal dialogs, reach private members and build sample DSS and XML files. Test
 * parallelization is turned off because DataFolder, environment variables and the licence server
 * process are shared by all tests.
 */
extern alias norvaria;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using _CALBEZA_Software;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own store folder, used by both ObviZa's and norvaRia's copy of the store,
/// and helpers to drive the programs: settings, events, waiting, dialogs, private members.
/// </summary>
public abstract class StoreTest : IDisposable
{
    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens, so every test gets a fresh, distinct
    /// folder name.
    /// </summary>
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "calbeza-" + Guid.NewGuid().ToString("N"));
    protected readonly _CALBEZA Store = new _CALBEZA();
    /// <summary>The captions of the modal dialogs answered so far.</summary>
    protected readonly List<string> Dialogs = new List<string>();
    /// <summary>
    /// Answering timers are kept so Dispose can stop them before the forms they poll are disposed.
    /// </summary>
    private readonly List<System.Windows.Forms.Timer> timers = new List<System.Windows.Forms.Timer>();

    protected StoreTest()
    {
        Directory.CreateDirectory(Folder);
        _CALBEZA.DataFolder = Folder;
        // norvaRia's assembly has its own copy of the static DataFolder, so it has to be set
        // separately.
        norvaria::_CALBEZA_Software._CALBEZA.DataFolder = Folder;
    }

    public void Dispose()
    {
        timers.ForEach(t => t.Dispose());
        // The open forms are copied first, because disposing a form removes it from
        // Application.OpenForms during the loop. Failures while deleting the folder are ignored.
        Application.OpenForms.Cast<Form>().ToList().ForEach(f => f.Dispose());
        try { Directory.Delete(Folder, true); } catch (Exception) { }
    }

    protected void Set(string key, object value)
    {
        // Settings are stored as text for app 2, so a bool is written as "True" or "False" and an
        // int in decimal.
        Store.SetStringSetting(2, "", key, value.ToString());
    }

    protected List<string> Events()
    {
        // Reads the Events table of CALBEZA.db in rowid (insertion) order, each row as "Code:
        // Message". An empty message gives for example "AppStarted: ".
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Folder, "CALBEZA.db")))
        using (SqliteCommand command = new SqliteCommand("SELECT Code || ': ' || Message FROM Events ORDER BY rowid", connection))
        {
            connection.Open();
            List<string> list = new List<string>();
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read()) list.Add(reader.GetString(0));
            }
            return list;
        }
    }

    /// <summary>Pumps the window messages until the condition holds or the given time (15 s unless told) passes.</summary>
    protected static bool WaitFor(Func<bool> condition, int milliseconds = 15000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition() && watch.ElapsedMilliseconds < milliseconds)
        {
            // DoEvents lets Forms timers, such as the dialog answerer, and UI updates run on this
            // thread while the test waits.
            Application.DoEvents();
            Thread.Sleep(50);
        }
        // The condition is checked once more, so a result that comes true on the deadline still
        // counts.
        return condition();
    }

    protected static int FreePort()
    {
        // Port 0 lets the system pick a free port. The listener is stopped at once so the code
        // under test can use it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    protected static string RepoFile(string relative)
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir);
        return Path.Combine(dir, relative);
    }

    private static readonly Lazy<string> licenseServer = new Lazy<string>(() =>
    {
        int port = FreePort();
        // The Python licence server gets the port as its argument and is killed when the test
        // process exits.
        Process server = Process.Start(new ProcessStartInfo("python3", "\"" + RepoFile("stubs/license_server.py") + "\" " + port) { UseShellExecute = false });
        AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
        // Waits until a TCP connection succeeds, so the first Validate does not reach a port that
        // is not yet listening.
        WaitFor(() => { try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; } });
        return "http://127.0.0.1:" + port + "/v1/license";
    });

    /// <summary>The refusing licence-server stand-in of stubs/, started once.</summary>
    protected static string LicenseServer
    {
        get { return licenseServer.Value; }
    }

    /// <summary>The settings README gives for a run: one watched folder, e-mail to smtpPort.</summary>
    protected string ConfigureRun(int smtpPort)
    {
        string watched = Path.Combine(Folder, "in");
        Directory.CreateDirectory(watched);
        // These keys are read back by the programs. Folder entries are numbered from 1 and
        // FolderCount says how many to read.
        Set("LicenseServer", LicenseServer);
        Set("LicenseKey", "TEST-KEY");
        Set("EmailServer", "127.0.0.1");
        Set("EmailPort", smtpPort);
        Set("EmailEnableSSL", false);
        Set("EmailAuthenticationRequired", false);
        Set("EmailFromAddress", "obviza@example.com");
        Set("EmailToAddress", "office@example.com");
        Set("EmailSubject", "New %f% by %ai%");
        // The body uses DSS and Philips placeholders together. Each file type fills in only its
        // own and leaves the other's placeholders unexpanded.
        Set("EmailBody", "Job %DSS:JobNbr% (%DSS:WorkType%, %DSS:Length%) dept %Philips:Department%%lf%%F%");
        Set("FolderCount", 1);
        Set("Folder1", watched);
        // The mask "*" lets both .dss and .xml files trigger a notification.
        Set("Folder1FilenameMask", "*");
        Set("Folder1NotifyEmail", "typist@example.com");
        return watched;
    }

    /// <summary>A program in the test's folder that writes the arguments it is started with.</summary>
    protected string RecordingScript(string name)
    {
        string pathname = Path.Combine(Folder, name);
        // $0 is the script's own path, so the arguments go to a file with ".args" appended, beside
        // the script.
        File.WriteAllText(pathname, "#!/bin/sh\necho \"$@\" > \"$0.args\"\n");
        // WaitForExit ensures the script is executable before any test starts it.
        Process.Start("chmod", "+x \"" + pathname + "\"").WaitForExit();
        return pathname;
    }

    /// <summary>The arguments the recording script was started with, once it has written them.</summary>
    protected static string ArgumentsOf(string script)
    {
        // The script runs separately from the test, so this waits until it has written something
        // before reading.
        Xunit.Assert.True(WaitFor(() => File.Exists(script + ".args") && File.ReadAllText(script + ".args").Length > 0));
        return File.ReadAllText(script + ".args");
    }

    protected static byte[] Dss(string author, uint job, string length, string workType)
    {
        // A 1024-byte header: the version byte 2 and "dss" at the start, the author padded to 16
        // bytes at 12, and the job number at 28 in the machine's byte order.
        byte[] header = new byte[1024];
        header[0] = 2;
        Encoding.ASCII.GetBytes("dss").CopyTo(header, 1);
        Encoding.ASCII.GetBytes(author.PadRight(16)).CopyTo(header, 12);
        BitConverter.GetBytes(job).CopyTo(header, 28);
        // The 24 characters before it put the length at bytes 62 to 67, for example "000230".
        Encoding.ASCII.GetBytes("261213101500261213101730" + length).CopyTo(header, 38);
        Encoding.ASCII.GetBytes(workType).CopyTo(header, 900);
        return header;
    }

    protected const string PhilipsXml = "<PhilipsDescriptor><AuthorId>DRSMITH</AuthorId><Department>Cardiology</Department></PhilipsDescriptor>";

    /// <summary>
    /// Answers every modal dialog that opens while the test pumps messages: records its caption,
    /// lets answer handle it, and closes it when answer returns false.
    /// </summary>
    protected System.Windows.Forms.Timer AnswerDialogs(Func<Form, bool> answer)
    {
        HashSet<Form> answered = new HashSet<Form>();
        // A Forms timer ticks only while messages are pumped, as in WaitFor or a modal dialog's
        // own loop.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            // Set.Add returns false for a form already seen, so each dialog is recorded and
            // answered once. ToList is needed because Close changes OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && answered.Add(f)).ToList())
            {
                Dialogs.Add(form.Text);
                if (!answer(form)) form.Close();
            }
        };
        timer.Start();
        timers.Add(timer);
        return timer;
    }

    protected static string AllText(Control control)
    {
        // Collects the text of the control and of all its children, depth first, one per line.
        return control.Text + "\n" + string.Join("\n", control.Controls.Cast<Control>().Select(AllText));
    }

    protected static T Field<T>(object o, string name)
    {
        // Only instance fields that are not public and are declared on the object's own runtime
        // type are found, not private fields of a base class.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    protected static void Call(object o, string name, params object[] args)
    {
        // Invokes a handler that is not public, for example with (sender, EventArgs.Empty), as its
        // event would.
        o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
    }
}
