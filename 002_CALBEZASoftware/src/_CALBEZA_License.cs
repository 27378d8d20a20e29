using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace _CALBEZA_Software
{
    /// <summary>
    /// The licensed values kept for offline use: key, token, app, licence id and the features in
    /// the order the callers add them (ints and bools).
    /// </summary>
    public class _CALBEZA_LicenseValues
    {
        public string Key;
        public string Token = "";
        public int AppId;
        public int Id = -1;
        public List<object> FeatureList = new List<object>();

        public _CALBEZA_LicenseValues(string key)
        {
            Key = key;
        }
    }

    /// <summary>
    /// Checks a licence key with the licence server at Server. The request is an HTTP POST of
    /// key, app, version and token; the answer is "name=value" lines: valid (true/false), reason,
    /// id, token and feature0, feature1, ... When the server does not answer, the check fails,
    /// whatever offline copy SaveLicenseValues has written.
    /// </summary>
    public class _CALBEZA_License
    {
        public enum ResultCode { OK, Refused, NoAnswer };

        public string Key = "";
        public string Server = "";
        public string Token = "";
        public int Id = -1;
        public bool Valid;
        public string LastErrorStr = "";

        private int _AppId;
        private string _Version;
        private Dictionary<string, string> _Answer = new Dictionary<string, string>();

        public _CALBEZA_License(int appId, string version)
        {
            _AppId = appId;
            _Version = version;
        }

        private string OfflinePathname
        {
            get { return (Path.Combine(_CALBEZA.DataFolder, "License" + _AppId.ToString() + ".txt")); }
        }

        public ResultCode Validate()
        {
            Valid = false;
            Id = -1;
            _Answer.Clear();
            try
            {
                using (WebClient client = new WebClient())
                {
                    NameValueCollection request = new NameValueCollection();
                    request["key"] = Key;
                    request["app"] = _AppId.ToString();
                    request["version"] = _Version;
                    request["token"] = Token;
                    string answer = Encoding.UTF8.GetString(client.UploadValues(Server, request));
                    foreach (string line in answer.Split('\n'))
                    {
                        int n = line.IndexOf('=');
                        if (n > 0)
                        {
                            _Answer[line.Substring(0, n).Trim()] = line.Substring(n + 1).Trim();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LastErrorStr = ex.Message;
                return (ResultCode.NoAnswer);
            }

            if (Answer("valid", "false") != "true")
            {
                LastErrorStr = Answer("reason", "The licence server refused the key.");
                return (ResultCode.Refused);
            }
            Valid = true;
            Id = int.Parse(Answer("id", "-1"));
            Token = Answer("token", Token);
            LastErrorStr = "";
            return (ResultCode.OK);
        }

        private string Answer(string name, string def)
        {
            string value;
            return (_Answer.TryGetValue(name, out value) ? value : def);
        }

        /// <summary>
        /// A feature of the last valid answer for licence id; def when it was not given.
        /// </summary>
        public int GetLicenseFeature(int id, int featureNbr, int def)
        {
            int value;
            return ((id == Id && int.TryParse(Answer("feature" + featureNbr.ToString(), ""), out value)) ? value : def);
        }

        public bool GetLicenseFeature(int id, int featureNbr, bool def)
        {
            bool value;
            return ((id == Id && bool.TryParse(Answer("feature" + featureNbr.ToString(), ""), out value)) ? value : def);
        }

        /// <summary>
        /// One line each: key, token, app, id, then each feature as "int:3" or "bool:True".
        /// </summary>
        public void SaveLicenseValues(_CALBEZA_LicenseValues values)
        {
            Directory.CreateDirectory(_CALBEZA.DataFolder);
            IEnumerable<string> features = values.FeatureList.Select(f => ((f is bool) ? "bool:" : "int:") + f.ToString());
            File.WriteAllLines(OfflinePathname, new[] { values.Key, values.Token, values.AppId.ToString(), values.Id.ToString() }.Concat(features));
        }

        public _CALBEZA_LicenseValues LoadLicenseValues()
        {
            string[] lines = File.ReadAllLines(OfflinePathname);
            _CALBEZA_LicenseValues values = new _CALBEZA_LicenseValues(lines[0]);
            values.Token = lines[1];
            values.AppId = int.Parse(lines[2]);
            values.Id = int.Parse(lines[3]);
            foreach (string line in lines.Skip(4))
            {
                string value = line.Substring(line.IndexOf(':') + 1);
                values.FeatureList.Add(line.StartsWith("bool:") ? (object)bool.Parse(value) : int.Parse(value));
            }
            return (values);
        }
    }
}
