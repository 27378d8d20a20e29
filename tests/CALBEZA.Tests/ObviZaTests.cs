/*
 * Drives the ObviZa main window end to end. Its private menu items, buttons, timers and handlers
 * are reached by reflection, and a polling timer answers each modal dialog and records its
 * caption. Each test writes settings for app 2 into its own store, starts Form1 through Start,
 * acts, and then checks the window title, the log box, the recorded captions, the stored settings
 * and the Events table. Everything outside the program runs locally: the licence server, which
 * refuses the key, an in-process SMTP server on a free port, and shell scripts that record how
 * they were started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using netDumbster.smtp;
using Xunit;
using _CALBEZA_Software;

/// <summary>
/// ObviZa driven as a user would: the main window is shown, its menus clicked, and each modal
/// dialog answered.
/// </summary>
public class ObviZaTests : StoreTest
{
    private Form1 Start(Func<Form, bool> answer)
    {
        // The answering timer has to run before Form1 is built, because start-up can open dialogs
        // such as the key prompt or the licence error box.
        AnswerDialogs(answer);
        Form1 form = new Form1();
        form.Show();
        // The tests assume that start-up, with its licence check and any dialogs, is over once
        // this prompt shows. A false result fails the test after the 15 s default of WaitFor.
        Assert.True(WaitFor(() => Field<RichTextBox>(form, "richTextBox1").Text.Contains("Choose \"File > Start\" to start processing.")));
        return form;
    }

    private static void Click(Form form, string menuItem)
    {
        // PerformClick runs the item's Click handlers as a user click would, so the menu never has
        // to be opened.
        Field<ToolStripMenuItem>(form, menuItem).PerformClick();
    }

    /// <summary>
    /// No key is stored, so start-up asks for one. The answer fills in the key and confirms. Any
    /// other form gets false and is closed, which records and dismisses the refusal box.
    /// </summary>
    [Fact]
    public void Start_asks_for_a_key_shows_the_refusal_and_runs_as_a_trial_until_Exit()
    {
        Set("LicenseServer", LicenseServer);
        Form1 form = Start(f =>
        {
            FormLicense license = f as FormLicense;
            if (license == null) return false;
            license.LicenseKey = "TEST-KEY";
            license.DialogResult = DialogResult.OK;
            return true;
        });
        // The captions come in order: the prompt first, then the refusal of the key that was just
        // entered.
        Assert.Equal(new[] { "License Key", "License Error" }, Dialogs);
        // The key is kept for app 2 even though the server refused it.
        Assert.Equal("TEST-KEY", Store.GetStringSetting(2, "LicenseKey", "", ""));
        Assert.Equal("CALBEZA Software - ObviZa [Unlicensed]", form.Text);
        Assert.Contains("Unlicensed trial. 2 notifications permitted.", Field<RichTextBox>(form, "richTextBox1").Text);
        // Available is false because neither LED indicator is enabled in this test's settings.
        Assert.False(Field<ToolStripMenuItem>(form, "lEDToolStripMenuItem").Available);

        Click(form, "exitToolStripMenuItem");
        // Events come back in row order, so this checks that the login lies between start and stop
        // and that nothing else was logged.
        Assert.Equal(new[] { "AppStarted: ", "Login: Login", "AppStopped: " }, Events());
    }

    [Fact]
    public void File_Start_mails_a_new_file_logs_a_missing_address_and_stops_at_the_trial_limit()
    {
        // The SMTP server listens on a free port so mails can be counted and read. Disposing it at
        // the end of the block stops it.
        using (SimpleSmtpServer smtp = SimpleSmtpServer.Start(FreePort()))
        {
            // ConfigureRun sets one watched folder with mask "*" and the subject and body
            // templates that the assertions below expand.
            string watched = ConfigureRun(smtp.Configuration.Port);
            // Answering false closes every dialog, here the licence error, so processing runs as a
            // trial.
            Form1 form = Start(f => false);
            RichTextBox log = Field<RichTextBox>(form, "richTextBox1");
            Click(form, "startToolStripMenuItem");
            Assert.Contains("Monitoring " + watched, log.Text);

            // The header's length "000230" shows as 00:02:30 in the body, and %ai% becomes the
            // header's author in the subject.
            File.WriteAllBytes(Path.Combine(watched, "a.dss"), Dss("DRSMITH", 4711, "000230", "Letter"));
            Assert.True(WaitFor(() => log.Text.Contains("<a.dss> Notification sent to <typist@example.com> Author: DRSMITH")));
            Assert.True(WaitFor(() => smtp.ReceivedEmailCount == 1));
            Assert.Equal("New a.dss by DRSMITH", smtp.ReceivedEmail[0].Headers["Subject"]);
            Assert.Contains("Job 4711 (Letter, 00:02:30)", smtp.ReceivedEmail[0].MessageParts[0].BodyData);

            // The empty address is written into the running setup object, and the test expects the
            // next file to see it without a restart.
            Field<_lorriNoSetup>(form, "_SetupInfo").FolderList[0].NotifyEmailAddress = "";
            File.WriteAllText(Path.Combine(watched, "b.xml"), PhilipsXml);
            Assert.True(WaitFor(() => log.Text.Contains("<b.xml> No notification email address defined. Author: DRSMITH")));
            File.WriteAllBytes(Path.Combine(watched, "c.dss"), Dss("DRSMITH", 4712, "000010", ""));
            // The trial allows two notifications but only one mail went out. The assertions
            // therefore expect the file without an address to use up the second slot.
            Assert.True(WaitFor(() => log.Text.Contains("<c.dss> License required for additional notifications.")));
            Assert.Equal(1, smtp.ReceivedEmailCount);
        }
    }

    /// <summary>
    /// The answer fills in only the folder dialog. Checking "*.xml" first confirms the default mask
    /// a new folder starts with. Every other dialog, such as "Leave?", is closed.
    /// </summary>
    [Fact]
    public void Setup_dialog_New_then_Save_and_Exit_stores_the_folder_the_reopened_dialog_lists_it_and_Cancel_asks_only_after_a_change()
    {
        AnswerDialogs(f =>
        {
            FormFolder folder = f as FormFolder;
            if (folder == null) return false;
            Assert.Equal("*.xml", folder.Mask);
            folder.FolderName = "/data/in";
            folder.Mask = "*.dss";
            folder.Email = "typist@example.com";
            folder.IncludeSubDirs = true;
            folder.DialogResult = DialogResult.OK;
            return true;
        });
        // The store is empty here, so the dialog opens with no folders.
        _lorriNoSetup setup = new _lorriNoSetup("");
        setup.ReadDb();
        FormSetup dialog = new FormSetup { Setup = setup };
        dialog.Show();
        Field<Button>(dialog, "buttonNew").PerformClick();
        Field<Button>(dialog, "buttonOk").PerformClick();

        // A fresh object read from the store shows what was written, not what the dialog still
        // holds in memory.
        _lorriNoSetup read = new _lorriNoSetup("");
        read.ReadDb();
        _CALBEZA_FolderMonitor saved = read.FolderList.Single();
        Assert.Equal(new object[] { "/data/in", "*.dss", "typist@example.com", true, "" }, new object[] { saved.Folder, saved.FilenameMask, saved.NotifyEmailAddress, saved.IncludeSubDirs, saved.PluginDll });

        FormSetup unchanged = new FormSetup { Setup = setup };
        unchanged.Show();
        Assert.Equal("/data/in", Field<ListView>(unchanged, "listViewFolders").Items[0].Text);
        Field<Button>(unchanged, "buttonCancel").PerformClick();
        Assert.False(unchanged.Visible);

        FormSetup discarded = new FormSetup { Setup = setup };
        discarded.Show();
        ListView list = Field<ListView>(discarded, "listViewFolders");
        list.Items[0].Selected = true;
        // Discard removes the selected folder from the list only. Cancel then asks "Leave?", which
        // the timer closes, and the stored count stays 1, so the removal is not saved.
        Field<Button>(discarded, "buttonDiscard").PerformClick();
        Assert.Empty(list.Items);
        Field<Button>(discarded, "buttonCancel").PerformClick();
        Assert.Equal(new[] { "Folder", "Leave?" }, Dialogs);
        Assert.Equal(1, Store.GetIntSetting(2, "FolderCount", "", 0));
    }

    [Fact]
    public void Manager_menus_start_the_configured_program_with_the_app_or_show_an_error_box()
    {
        string script = RecordingScript("mgr.sh");
        Environment.SetEnvironmentVariable("CALBEZA_TEST_FOLDER", Folder);
        // The %...% part has to be expanded from the variable set above, or the script is not
        // found and no arguments are written.
        Set("SettingsMgr", "%CALBEZA_TEST_FOLDER%/mgr.sh");
        // The event manager points to a file that does not exist, so its menu item is expected to
        // show an error box captioned "ObviZa".
        Set("EventMgr", Path.Combine(Folder, "missing"));
        Set("LicenseKey", "TEST-KEY");
        Set("LicenseServer", LicenseServer);
        Form1 form = Start(f => false);

        Click(form, "settingManagerToolStripMenuItem");
        // echo ends its output with a newline, hence the trailing "\n".
        Assert.Equal("--app 2\n", ArgumentsOf(script));
        Click(form, "viewEventLogToolStripMenuItem");
        Assert.Equal(new[] { "License Error", "ObviZa" }, Dialogs);
    }

    [Fact]
    public void User_Guide_hands_its_address_to_xdg_open_and_About_shows_version_key_validity_and_features()
    {
        string xdgOpen = RecordingScript("xdg-open");
        // Putting the test folder first on PATH means that opening the guide runs the recording
        // script named xdg-open instead of the system one.
        Environment.SetEnvironmentVariable("PATH", Folder + ":" + Environment.GetEnvironmentVariable("PATH"));
        Set("LicenseKey", "TEST-KEY");
        Set("LicenseServer", LicenseServer);
        string about = "";
        Form1 form = Start(f =>
        {
            // The About text, including all child controls, is captured before returning false
            // closes the box.
            if (f is FormAbout) about = AllText(f);
            return false;
        });
        Click(form, "userGuideToolStripMenuItem");
        Assert.Equal("https://www.docs.example/documents/obviza-user-guide-1-0.php\n", ArgumentsOf(xdgOpen));
        Click(form, "aboutToolStripMenuItem");
        // With the key refused, About lists these feature values: one folder, one author, no
        // subfolders, no plugin.
        foreach (string text in new[] { "ObviZa", "Version 1.0.0", "License Key: TEST-KEY", "License not valid", "Maximum Folders: 1", "Maximum Authors: 1", "Allow Subdirs: False", "Allow Plugin: False" })
        {
            Assert.Contains(text, about);
        }
    }

    [Fact]
    public void Licence_recheck_while_unlicensed_keeps_the_title_and_retries_every_minute()
    {
        Set("LicenseKey", "TEST-KEY");
        Set("LicenseServer", LicenseServer);
        Form1 form = Start(f => false);
        Timer timer = Field<Timer>(form, "timerLicense");
        // Clearing the title shows that the tick sets it again rather than leaving it as it was.
        form.Text = "";
        // The handler is called directly, with the timer as sender, instead of waiting a minute
        // for the tick.
        Call(form, "timerLicense_Tick", timer, EventArgs.Empty);
        Assert.Equal("CALBEZA Software - ObviZa [Unlicensed]", form.Text);
        // 60000 ms is the one-minute retry interval expected after a failed check.
        Assert.Equal(60000, timer.Interval);
        // Only the start-up box was recorded, so a failed recheck does not show another dialog.
        Assert.Equal(new[] { "License Error" }, Dialogs);
    }

    /// <summary>
    /// Runs once with both indicators enabled and once with both disabled. The serial port named
    /// below does not exist, so initializing the indicator fails.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LED_menu_shows_only_with_an_indicator_and_a_missing_device_leaves_ObviZa_running(bool enabled)
    {
        Set("LicenseKey", "TEST-KEY");
        Set("LicenseServer", LicenseServer);
        Set("FitStatEnabled", enabled);
        Set("FitStatComPort", "/dev/ttyCALBEZA9");
        Set("BlinkStickEnabled", enabled);
        Form1 form = Start(f => false);
        Assert.Equal(enabled, Field<ToolStripMenuItem>(form, "lEDToolStripMenuItem").Available);
        // The captions are sorted before comparing because the two boxes are not expected in a
        // fixed order.
        Assert.Equal(enabled ? new[] { "BlinkStick Initialization", "License Error" } : new[] { "License Error" }, Dialogs.OrderBy(d => d));
        Assert.Equal(enabled, Events().Any(e => e.StartsWith("Exception: fit-statUSB /dev/ttyCALBEZA9: ")));
        // Turning the LED off and clicking the balloon must return without an exception even
        // though no device was found.
        Click(form, "turnOffToolStripMenuItem");
        Call(form, "NotifyIcon1_BalloonTipClicked", null, EventArgs.Empty);
    }

    [Fact]
    public void Indicator_classes_without_a_device_report_it_once_and_then_do_nothing()
    {
        // Opening the missing port logs one event. Send and TurnOff afterwards must write nothing,
        // so exactly one event is expected.
        _CALBEZA_fitStatUSB led = new _CALBEZA_fitStatUSB();
        led.Initialize("/dev/ttyCALBEZA9", 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
        led.Send("#ff0000");
        led.TurnOff();
        Assert.Single(Events());

        _CALBEZA_BlinkStick blink = new _CALBEZA_BlinkStick();
        // Enable throws when no BlinkStick is attached. The colour, pulse and off calls after it
        // are expected not to throw.
        Assert.ThrowsAny<Exception>(() => blink.Enable(true));
        blink.SetColour("#ff0000");
        blink.Pulse("#0000ff", 1, 1000, 50);
        blink.TurnOff();
    }
}
