/*
 * Tests the classes that ObviZa and norvaRia share, each on its own: the settings store through
 * _lorriNoSetup, the licence check, the XML descriptor readers, the DSS header reader and the
 * e-mail sender. Each test works on its own store folder from StoreTest. Network tests either
 * reach the local licence server or a free port with nothing listening on it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using _CALBEZA_Software;

/// <summary>
/// The classes both programs share: the settings store, the licence check, the file readers and
/// the e-mail sender.
/// </summary>
public class SharedClassTests : StoreTest
{
    /// <summary>
    /// Builds each folder entry from its path, including the notify address, so an entry read back
    /// shows which folder it came from.
    /// </summary>
    private static _CALBEZA_FolderMonitor Monitor(string folder, string pluginDll)
    {
        return new _CALBEZA_FolderMonitor { Folder = folder, FilenameMask = "*.xml", IncludeSubDirs = true, NotifyEmailAddress = folder + "@example.com", PluginDll = pluginDll };
    }

    [Fact]
    public void UpdateFolders_then_ReadDb_gives_the_folders_back_and_shrinking_leaves_no_stale_keys()
    {
        // UpdateFolders writes the list to the store. A second instance then reads it, so the
        // check does not depend on the writer's in-memory list.
        _lorriNoSetup setup = new _lorriNoSetup("");
        setup.UpdateFolders(new List<_CALBEZA_FolderMonitor> { Monitor("/a", "a.dll"), Monitor("/b", ""), Monitor("/c", "c.dll") });

        _lorriNoSetup read = new _lorriNoSetup("");
        read.ReadDb();
        Assert.Equal(new[] { "/a", "/b", "/c" }, read.FolderList.Select(f => f.Folder));
        // Stored keys are numbered from 1, so the first folder is under Folder1.
        Assert.Equal("/a", Store.GetStringSetting(2, "Folder1", "", null));
        _CALBEZA_FolderMonitor third = read.FolderList[2];
        Assert.Equal(new object[] { "*.xml", true, "/c@example.com", "c.dll" }, new object[] { third.FilenameMask, third.IncludeSubDirs, third.NotifyEmailAddress, third.PluginDll });

        // Shrinking from three folders to one has to delete the keys of folders 2 and 3. A null
        // result here, with null as the default, means the key is absent.
        setup.UpdateFolders(new List<_CALBEZA_FolderMonitor> { Monitor("/z", "") });
        read.ReadDb();
        Assert.Equal(new[] { "/z" }, read.FolderList.Select(f => f.Folder));
        foreach (string key in new[] { "Folder2", "Folder2FilenameMask", "Folder3", "Folder3PluginDll", "Folder3NotifyEmail" })
        {
            Assert.Null(Store.GetStringSetting(2, key, "", null));
        }
    }

    [Fact]
    public void ReadDb_keeps_the_default_of_a_setting_that_is_not_stored()
    {
        // A value that does not parse as a number is expected to leave its default of 4000, just
        // like a setting that is missing.
        Set("EmailServer", "mail.example.com");
        Set("BalloonTimeMs", "not a number");
        _lorriNoSetup setup = new _lorriNoSetup("");
        setup.ReadDb();
        Assert.Equal("mail.example.com", setup.EmailValues.Server);
        Assert.Equal(25, setup.EmailValues.Port);
        Assert.True(setup.EmailValues.EnableSSL);
        Assert.Equal("New Dictation <%f%>", setup.EmailValues.Subject);
        Assert.Equal(4000, setup.BalloonTimeMs);
        // With nothing stored for it, the licence server keeps its built-in default address.
        Assert.Equal("http://licensing.example:8080/v1/license", setup.LicenseServer);
        // FolderCount is not stored, so no folders are read.
        Assert.Empty(setup.FolderList);
    }

    [Fact]
    public void Validate_against_the_refusing_stand_in_fails_with_its_reason()
    {
        // The local server refuses the key and gives a reason, which Validate copies into
        // LastErrorStr.
        _CALBEZA_License license = new _CALBEZA_License(2, "1.0.0") { Key = "TEST-KEY", Server = LicenseServer };
        Assert.Equal(_CALBEZA_License.ResultCode.Refused, license.Validate());
        Assert.False(license.Valid);
        Assert.Equal("Licence key 'TEST-KEY' is not valid for app 2.", license.LastErrorStr);
        // Validate resets Id to -1, so the id check passes. The answer has no feature0, however,
        // so parsing the empty default fails and the default 3 comes back.
        Assert.Equal(3, license.GetLicenseFeature(license.Id, 0, 3));
    }

    [Fact]
    public void Validate_without_an_answer_fails_even_with_an_offline_copy_of_the_same_key()
    {
        // A free port with nothing listening on it makes UploadValues throw, which Validate
        // reports as NoAnswer with the exception message.
        _CALBEZA_License license = new _CALBEZA_License(2, "1.0.0") { Key = "TEST-KEY", Server = "http://127.0.0.1:" + FreePort() + "/v1/license" };
        _CALBEZA_LicenseValues saved = new _CALBEZA_LicenseValues("TEST-KEY");
        saved.FeatureList.AddRange(new object[] { 5, 7, true, false });
        // The features are saved as "int:5", "int:7", "bool:True" and "bool:False" and read back
        // with their types. Comparing object arrays checks those types as well.
        license.SaveLicenseValues(saved);
        Assert.Equal(new object[] { 5, 7, true, false }, license.LoadLicenseValues().FeatureList);

        // Validate never reads the offline copy, so the saved key does not change the result.
        Assert.Equal(_CALBEZA_License.ResultCode.NoAnswer, license.Validate());
        Assert.False(license.Valid);
        Assert.NotEmpty(license.LastErrorStr);
    }

    private string Write(string name, string text)
    {
        string pathname = Path.Combine(Folder, name);
        File.WriteAllText(pathname, text);
        return pathname;
    }

    [Fact]
    public void Descriptors_are_told_apart_by_their_root_element_and_give_author_and_fields()
    {
        // Each reader accepts only its own root element. The last file is not well-formed, and
        // none of the readers is expected to accept it.
        string[] files =
        {
            Write("p.xml", PhilipsXml),
            Write("d.xml", "<DwxDescriptor><Author>DRWHO</Author><Priority>High</Priority></DwxDescriptor>"),
            Write("c.xml", "<CALBEZADescriptor><Author Id=\"DRNO\" /><Job><WorkType>Memo</WorkType></Job></CALBEZADescriptor>"),
            Write("o.xml", "<Other><AuthorId>X</AuthorId></Other>"),
            Write("b.xml", "<PhilipsDescriptor>"),
        };
        Assert.Equal(new[] { true, false, false, false, false }, files.Select(_CALBEZA_PhilipsXmlFile.IsDescriptor));
        Assert.Equal(new[] { false, true, false, false, false }, files.Select(_CALBEZA_DWxXmlFile.IsDescriptor));
        Assert.Equal(new[] { false, false, true, false, false }, files.Select(_CALBEZA_Descriptor.IsDescriptor));

        _CALBEZA_PhilipsXmlFile philips = new _CALBEZA_PhilipsXmlFile(files[0]);
        Assert.Equal("DRSMITH", philips.AuthorId);
        Assert.Contains(philips.MetaDataList, m => m.Name == "Department" && m.Value == "Cardiology");
        _CALBEZA_DWxXmlFile dwx = new _CALBEZA_DWxXmlFile(files[1]);
        Assert.Equal("DRWHO", dwx.AuthorId);
        Assert.Contains(dwx.MetaDataList, m => m.Name == "Priority" && m.Value == "High");
        _CALBEZA_Descriptor own = new _CALBEZA_Descriptor(files[2]);
        // For this format the author id comes from the Id attribute, not from element text.
        Assert.Equal("DRNO", own.Author.Id);
        Assert.Contains(own.MetaDataList, m => m.Name == "WorkType" && m.Value == "Memo");
    }

    [Fact]
    public void DssFile_reads_the_header_of_DSS_and_DS2_and_refuses_other_files()
    {
        string dss = Path.Combine(Folder, "a.dss");
        File.WriteAllBytes(dss, Dss("DRSMITH", 4711, "012345", "Letter"));
        _CALBEZA_DssFile file = new _CALBEZA_DssFile(dss);
        Assert.True(file.Valid);
        // The length "012345" shows as 01:23:45. JobNumber has to be compared as 4711u, because
        // boxed int and uint are not equal.
        Assert.Equal(new object[] { "DRSMITH", 4711u, "Letter", "01:23:45" }, new object[] { file.Id, file.JobNumber, file.WorkType, file.LengthStr });

        byte[] ds2 = Dss("DRNO", 1, "000001", "");
        // A version byte of 3 with "ds2" is accepted, 4 is refused, and so are an all-zero header
        // and a text file.
        ds2[0] = 3;
        System.Text.Encoding.ASCII.GetBytes("ds2").CopyTo(ds2, 1);
        File.WriteAllBytes(dss, ds2);
        Assert.True(new _CALBEZA_DssFile(dss).Valid);

        ds2[0] = 4;
        File.WriteAllBytes(dss, ds2);
        Assert.False(new _CALBEZA_DssFile(dss).Valid);
        File.WriteAllBytes(dss, new byte[100]);
        Assert.False(new _CALBEZA_DssFile(dss).Valid);
        Assert.False(new _CALBEZA_DssFile(Write("t.dss", new string('x', 2000))).Valid);
    }

    [Fact]
    public void Email_send_that_fails_reports_its_reason()
    {
        // Nothing listens on the chosen port, so sending fails and LastResultStr has to hold a
        // reason other than "OK".
        EmailValues values = new EmailValues { Server = "127.0.0.1", Port = FreePort(), FromAddress = "a@example.com", ToAddress = "b@example.com" };
        _CALBEZA_Email email = new _CALBEZA_Email(values);
        Assert.Equal(_CALBEZA_Email.ResultCode.Error, email.Send());
        Assert.NotEqual("OK", email.LastResultStr);
        Assert.NotEmpty(email.LastResultStr);
    }
}
