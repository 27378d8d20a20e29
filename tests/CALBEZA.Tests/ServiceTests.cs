extern alias norvaria;
using System;
using System.IO;
using System.Linq;
using netDumbster.smtp;
using Xunit;
using Service = norvaria::_CALBEZA_Software._norvaRia;

/// <summary>
/// norvaRia as mono-service runs it: the service's OnStart starts the worker, files dropped into
/// the watched folder are mailed, pause and continue reach the worker, a stop request ends it
/// without waiting out its sleep, and pause, continue and stop write their event-log entries.
/// </summary>
public class ServiceTests : StoreTest
{
    [Fact]
    public void Service_mails_new_files_within_the_trial_and_logs_its_life_cycle()
    {
        string eventLog = Path.Combine(Folder, "eventlog");
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
        Service service = new Service();
        using (SimpleSmtpServer smtp = SimpleSmtpServer.Start(FreePort()))
        {
            string watched = ConfigureRun(smtp.Configuration.Port);
            Call(service, "OnStart", new object[] { new string[0] });
            // Paused before the worker's first pass, which logs it and then sleeps a minute; the
            // watchers go on mailing meanwhile.
            Call(service, "OnPause");
            Assert.True(WaitFor(() => Events().Contains("General: Monitoring " + watched)));
            Assert.Contains("License: License not valid.", Events());

            File.WriteAllBytes(Path.Combine(watched, "a.dss"), Dss("DRSMITH", 4711, "000230", "Letter"));
            Assert.True(WaitFor(() => smtp.ReceivedEmailCount == 1));
            File.WriteAllText(Path.Combine(watched, "b.xml"), PhilipsXml);
            Assert.True(WaitFor(() => smtp.ReceivedEmailCount == 2));
            File.WriteAllBytes(Path.Combine(watched, "c.dss"), Dss("DRSMITH", 4712, "000010", ""));
            Assert.True(WaitFor(() => Events().Contains("General: <c.dss> License required for additional notifications.")));

            Func<string, string> body = subject => smtp.ReceivedEmail.Single(m => m.Headers["Subject"] == subject).MessageParts[0].BodyData;
            Assert.Contains("Job 4711 (Letter, 00:02:30) dept %Philips:Department%", body("New a.dss by DRSMITH"));
            Assert.Contains("Job %DSS:JobNbr% (%DSS:WorkType%, %DSS:Length%) dept Cardiology", body("New b.xml by DRSMITH"));
            Assert.Contains("General: <a.dss> Notification sent to <typist@example.com>. Author: DRSMITH", Events());
            Assert.Equal(2, smtp.ReceivedEmailCount);
        }

        Assert.True(WaitFor(() => Events().Contains("General: Paused"), 130000));
        Call(service, "OnContinue");
        Assert.True(WaitFor(() => Events().Contains("General: Resumed"), 70000));
        // The worker now waits a minute for its next licence recheck; a stop request ends that.
        Field<norvaria::_CALBEZA_Software.NotificationThread>(service, "_NotificationThread").RequestStop();
        Assert.True(WaitFor(() => Events().Contains("AppStopped: ")));
        Call(service, "OnStop");
        string entries = string.Join("\n", Directory.GetFiles(eventLog, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
        foreach (string entry in new[] { "WelroNix Starting", "WelroNix Pausing", "WelroNix Continuing", "WelroNix Stopping" })
        {
            Assert.Contains(entry, entries);
        }
    }
}
