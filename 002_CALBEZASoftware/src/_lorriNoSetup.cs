/*
 * Holds the Notification Assistant settings and the list of watched folders. ReadDb loads each
 * value through the _CALBEZA setting calls, using the current field value as its default, and
 * rebuilds FolderList from numbered keys. UpdateFolders writes a new folder list back under the
 * same key scheme. LicenseToken assignments and UpdateLicenseKey write to storage at once; the
 * other setters change only the value in memory. Helpers for XML entity escaping and attribute
 * reading are included as well.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

namespace _CALBEZA_Software
{
    /// <summary>
    /// One watched folder. The default mask "*.ds?" matches extensions such as .dss and .ds2,
    /// because '?' stands for a single character.
    /// </summary>
    public class _CALBEZA_FolderMonitor
    {
        public string Folder = "";
        public string FilenameMask = "*.ds?";
        public bool IncludeSubDirs = false;
        public string PluginDll = "";
        public List<_CALBEZA_Notification_Type> NotificationTypeList = new List<_CALBEZA_Notification_Type>();
        public string NotifyEmailAddress = "";
        /// <summary>
        /// Neither ReadDb nor UpdateFolders reads or writes this field.
        /// </summary>
        public DateTime LastProccessedDate = new DateTime(2000, 1, 1);
    }


	public class _lorriNoSetup
	{
        /// <summary>
        /// The application code under which every setting of this class is read and written.
        /// </summary>
        private int _ThisApp = (int)_CALBEZA.AppCode.NotificationAssistant;
        private _CALBEZA _CALBEZA = new _CALBEZA();
        public string Pathname { get; set; }

        /// <summary>
        /// Stored raw. SettingsMgrPathname() applies DoSubstitutions on each call, while the
        /// Unsubstituted property gets or sets the raw text.
        /// </summary>
        private string _SettingsMgrPathname = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\CALBEZA Software\\Settings Mgr\\calbezaSettingsMgr.exe";
        public string SettingsMgrPathname()
        {
            return (_CALBEZA.DoSubstitutions(_SettingsMgrPathname));
        }
        public string SettingsMgrPathnameUnsubstituted
        {
            get { return (_SettingsMgrPathname); }
            set { _SettingsMgrPathname = value; }
        }

        /// <summary>
        /// The same raw and substituted pair as the settings manager path, for the event manager
        /// executable.
        /// </summary>
        private string _EventMgrPathname = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\CALBEZA Software\\Event Mgr\\calbezaEventMgr.exe";
        public string EventMgrPathname()
        {
            return (_CALBEZA.DoSubstitutions(_EventMgrPathname));
        }
        public string EventMgrPathnameUnsubstituted
        {
            get { return (_EventMgrPathname); }
            set { _EventMgrPathname = value; }
        }

        public bool fitStatEnabled { get; set; }
        public string fitStatComPort { get; set; } = "COM3";
        public string fitStatAlertString { get; set; } = "B#0000FF-0200#000000-0600";

        public bool BlinkStickEnabled { get; set; }
        public string BlinkStickAlertString { get; set; } = "#ff0000";


        public enum IndicatorLEDTypes { None = 0, fitStatUSB = 1, BlinkStick = 2 };
        public IndicatorLEDTypes IndicatorLEDType;
        public int BalloonTimeMs { get; set; } = 4000;

        private string _LicenseKey = "";
        public string LicenseKey
        {
            get { return (_LicenseKey); }
            set { _LicenseKey = value; }
        }

        private string _LicenseServer = "http://licensing.example:8080/v1/license";
        public  string LicenseServer
        {
            get { return (_LicenseServer); }
            set { _LicenseServer = value; }
        }

        private string _LicenseToken = "";
        /// <summary>
        /// Every assignment also writes the "LicenseToken" setting. ReadDb sets the backing field
        /// directly, so reading the settings does not write them back.
        /// </summary>
        public string LicenseToken
        {
            get { return (_LicenseToken); }
            set
            {
                _LicenseToken = value;
                WriteStringSetting("LicenseToken", value);
            }
        }

        /// <summary>
        /// Unlike LicenseToken, the LicenseKey setter keeps the key only in memory, so this method
        /// is the one that also stores it.
        /// </summary>
        public void UpdateLicenseKey(string value)
        {
            LicenseKey = value;
            WriteStringSetting("LicenseKey", value);
        }


        private bool _HideOnStartup = false;
        public bool HideOnStartup
        {
            get { return(_HideOnStartup);  }
            set { _HideOnStartup = value; }
        }

        public bool StartProcessingOnStartup { get; set; }

        public List<_CALBEZA_FolderMonitor> FolderList = new List<_CALBEZA_FolderMonitor>();

  
        const string RootNodeName = "_CALBEZA_Software";
        const string AppNodeName = "NotificationAssistant";

        public EmailValues  EmailValues = new EmailValues();


        public _lorriNoSetup(string pathname)
        {
            Pathname = pathname;
            Initialize();
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// FolderList is cleared first, so a second call rebuilds the list and does not append
        /// duplicates. Each Get call falls back to the value the field held before the call.
        /// </summary>
        public _CALBEZA.Result ReadDb()
        {
            string AuxKeyStr = "";
            string SectionStr;

            FolderList.Clear();
            _HideOnStartup = _CALBEZA.GetBoolSetting(_ThisApp, "HideOnStartup", AuxKeyStr, _HideOnStartup);
            _SettingsMgrPathname = _CALBEZA.GetStringSetting(_ThisApp, "SettingsMgr", AuxKeyStr, SettingsMgrPathnameUnsubstituted);
            _EventMgrPathname = _CALBEZA.GetStringSetting(_ThisApp, "EventMgr", AuxKeyStr, EventMgrPathnameUnsubstituted);
            StartProcessingOnStartup = _CALBEZA.GetBoolSetting(_ThisApp, "StartProcessingOnStartup", AuxKeyStr, StartProcessingOnStartup);

            _LicenseKey = _CALBEZA.GetStringSetting(_ThisApp, "LicenseKey", AuxKeyStr, _LicenseKey);
            _LicenseServer = _CALBEZA.GetStringSetting(_ThisApp, "LicenseServer", AuxKeyStr, _LicenseServer);
            _LicenseToken = _CALBEZA.GetStringSetting(_ThisApp, "LicenseToken", AuxKeyStr, _LicenseToken);
            // fitStat
            fitStatEnabled = _CALBEZA.GetBoolSetting(_ThisApp, "FitStatEnabled", AuxKeyStr, fitStatEnabled);
            fitStatComPort = _CALBEZA.GetStringSetting(_ThisApp, "FitStatComPort", AuxKeyStr, fitStatComPort);
            fitStatAlertString = _CALBEZA.GetStringSetting(_ThisApp, "FitStatAlertString", AuxKeyStr, fitStatAlertString);

            BlinkStickEnabled = _CALBEZA.GetBoolSetting(_ThisApp, "BlinkStickEnabled", AuxKeyStr, BlinkStickEnabled);
            BlinkStickAlertString = _CALBEZA.GetStringSetting(_ThisApp, "BlinkStickAlertString", AuxKeyStr, BlinkStickAlertString);

            // The built-in body and subject are set before they are read, so they become the
            // fallback when no stored template exists.
            EmailValues.Body = "A new dictation has arrived.%lf%%lf%Filename: %f%%lf%Author: %ai%";
            EmailValues.Subject = "New Dictation <%f%>";
            EmailValues.AuthenticationRequired = _CALBEZA.GetBoolSetting(_ThisApp, "EmailAuthenticationRequired", AuxKeyStr, true, false);
            EmailValues.BccAddress = _CALBEZA.GetStringSetting(_ThisApp, "EmailBccAddress", AuxKeyStr, "");
            EmailValues.Body = _CALBEZA.GetStringSetting(_ThisApp, "EmailBody", AuxKeyStr, EmailValues.Body);
            EmailValues.CcAddress = _CALBEZA.GetStringSetting(_ThisApp, "EmailCcAddress", AuxKeyStr, "");
            EmailValues.Domain = _CALBEZA.GetStringSetting(_ThisApp, "EmailDomain", AuxKeyStr, "");
            EmailValues.FromAddress = _CALBEZA.GetStringSetting(_ThisApp, "EmailFromAddress", AuxKeyStr, "");
            EmailValues.IsHtml = _CALBEZA.GetBoolSetting(_ThisApp, "IsHtml", AuxKeyStr, false, false);
            EmailValues.Password = _CALBEZA.GetStringSetting(_ThisApp, "EmailPassword", AuxKeyStr, "");
            EmailValues.Port = _CALBEZA.GetIntSetting(_ThisApp, "EmailPort", AuxKeyStr, 25);
            EmailValues.Server = _CALBEZA.GetStringSetting(_ThisApp, "EmailServer", AuxKeyStr, "");
            EmailValues.Subject = _CALBEZA.GetStringSetting(_ThisApp, "EmailSubject", AuxKeyStr, EmailValues.Subject);
            EmailValues.ToAddress = _CALBEZA.GetStringSetting(_ThisApp, "EmailToAddress", AuxKeyStr, "");
            EmailValues.Username = _CALBEZA.GetStringSetting(_ThisApp, "EmailUsername", AuxKeyStr, "");
            EmailValues.EnableSSL = _CALBEZA.GetBoolSetting(_ThisApp, "EmailEnableSSL", AuxKeyStr, true);
            BalloonTimeMs = _CALBEZA.GetIntSetting(_ThisApp, "BalloonTimeMs", AuxKeyStr, BalloonTimeMs);

            // Now get the list of watch folders
            int cnt = _CALBEZA.GetIntSetting(_ThisApp, "FolderCount", AuxKeyStr, 0);
            // Keys are numbered from 1. For example, FolderCount 2 reads Folder1,
            // Folder1FilenameMask, Folder1IncludeSubDirs, Folder1NotifyEmail and Folder1PluginDll,
            // and then the same keys for Folder2.
            for (int i = 1; i <= cnt; i++)
            {
                _CALBEZA_FolderMonitor fm = new _CALBEZA_FolderMonitor();
                SectionStr = "Folder" + i.ToString();
                fm.Folder = _CALBEZA.GetStringSetting(_ThisApp, SectionStr, AuxKeyStr, "");
                fm.FilenameMask = _CALBEZA.GetStringSetting(_ThisApp, SectionStr + "FilenameMask", AuxKeyStr, fm.FilenameMask);
                fm.IncludeSubDirs = _CALBEZA.GetBoolSetting(_ThisApp, SectionStr + "IncludeSubDirs", AuxKeyStr, false);
                fm.NotifyEmailAddress = _CALBEZA.GetStringSetting(_ThisApp, SectionStr + "NotifyEmail", AuxKeyStr, "");
                fm.PluginDll = _CALBEZA.GetStringSetting(_ThisApp, SectionStr + "PluginDll", AuxKeyStr, "");
                FolderList.Add(fm);
            }

            return (_CALBEZA.Result.OK);
        }

        /// <summary>
        /// The old count is read first, and each old FolderN entry is deleted using its section
        /// name followed by "%". The new count and entries are then written from position 1.
        /// </summary>
        public _CALBEZA.Result UpdateFolders(List<_CALBEZA_FolderMonitor> FolderList)
        {
            string AuxKeyStr = "";

            // Now get the list of watch folders
            int cnt = _CALBEZA.GetIntSetting(_ThisApp, "FolderCount", AuxKeyStr, 0);
            for (int i = 1; i <= cnt; i++)
            {
                string SectionStr = "Folder" + i.ToString();
                _CALBEZA.DeleteSetting(_ThisApp, AuxKeyStr, SectionStr + "%");
            }

            // The count is written before the entries, using the same 1-based naming that ReadDb
            // reads.
            _CALBEZA.SetIntSetting(_ThisApp, AuxKeyStr, "FolderCount", FolderList.Count);
            for (int i = 1; i <= FolderList.Count; i++)
            {
                string SectionStr = "Folder" + i.ToString();
                _CALBEZA.SetStringSetting(_ThisApp, AuxKeyStr, SectionStr, FolderList[i-1].Folder);
                _CALBEZA.SetStringSetting(_ThisApp, AuxKeyStr, SectionStr + "FilenameMask", FolderList[i - 1].FilenameMask);
                _CALBEZA.SetBoolSetting(_ThisApp, AuxKeyStr, SectionStr + "IncludeSubDirs", FolderList[i - 1].IncludeSubDirs);
                _CALBEZA.SetStringSetting(_ThisApp, AuxKeyStr, SectionStr + "NotifyEmail", FolderList[i - 1].NotifyEmailAddress);
                _CALBEZA.SetStringSetting(_ThisApp, AuxKeyStr, SectionStr + "PluginDll", FolderList[i - 1].PluginDll);
            }
            // After the write, this instance holds the caller's list object itself.
            this.FolderList = FolderList;


            return (_CALBEZA.Result.OK);
        }



        /// <summary>
        /// Stores a string under this application's code with an empty auxiliary key, the same key
        /// scheme ReadDb reads.
        /// </summary>
        public _CALBEZA.Result WriteStringSetting(string key, string value)
        {
            int thisApp = (int)_CALBEZA.AppCode.NotificationAssistant;
            string AuxKeyStr = "";
            return (_CALBEZA.SetStringSetting(thisApp, AuxKeyStr, key, value));
        }

        /// <summary>
        /// Reverses DoXmlSubstitutions for the five predefined XML entities.
        /// </summary>
        private string RemoveXmlSubstitutions(string str)
        {
            // "&amp;" is decoded last so a text like "&amp;lt;" becomes "&lt;" and is not decoded
            // a second time into "<".
            str = str.Replace("&lt;", "<");
            str = str.Replace("&gt;", ">");
            str = str.Replace("&amp;", "&");
            str = str.Replace("&quot;", "\"");
            str = str.Replace("&apos;", "'");
            return (str);
        }

        /// <summary>
        /// Escapes the five characters that XML reserves.
        /// </summary>
        private string DoXmlSubstitutions(string str)
        {
            // "&" is encoded first; doing it later would re-escape the ampersands just added,
            // turning "<" into "&amp;lt;".
            str = str.Replace("&", "&amp;");
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            str = str.Replace("\"", "&quot;");
            str = str.Replace("'", "&apos;");
            return (str);
        }

        /// <summary>
        /// Looks only at the first character, ignoring case. "t", "y" and "1" give true, so "Yes"
        /// and "TRUE" are true and "no" or "0" is false. An empty value returns def.
        /// </summary>
        private bool GetBoolAttribute(XmlNode node, string attribName, bool def)
        {
            try
            {
                string s = node.Attributes[attribName].InnerText;
                if (s.Length == 0)
                {
                    return (def);
                }

                char c = s.ToLower()[0];
                switch (c)
                {
                    case 't': 
                    case 'y': 
                    case '1': return (true);                   
                    
                    default : return (false);
                }
            }
            catch (Exception )
            {
            }
            return (false);
        }

        /// <summary>
        /// Selects an absolute XPath of the form /_CALBEZA_Software/NotificationAssistant/nodeName.
        /// </summary>
        private XmlNode GetAppNode(XmlDocument doc, string nodeName)
        {
            return (doc.DocumentElement.SelectSingleNode("/" + RootNodeName + "/" + AppNodeName + "/" + nodeName ));
        }
    }
}
