using System;
using System.IO;
using Mono.Data.Sqlite;

namespace _CALBEZA_Software
{
    /// <summary>
    /// The settings store and event log shared by every CALBEZA program: one SQLite file under
    /// DataFolder, its tables created on first use. Settings are keyed by app, aux key and key;
    /// each logged event is one row (time, app, code, user, message).
    /// </summary>
    public class _CALBEZA
    {
        /// <summary>
        /// The number of an app is the value given to the managers as "--app".
        /// </summary>
        public enum AppCode { NotificationAssistant = 2 };
        public enum EventCode { General, AppStarted, AppStopped, Login, License, Debug, Exception };
        public enum Result { OK, Error };

        /// <summary>
        /// Holds the store and the offline licence files; a test may point it at its own folder.
        /// </summary>
        public static string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CALBEZA Software");

        public string AppLogin { get; set; } = "";

        /// <summary>
        /// The folder whose store already has its tables, so they are made once, not on every call.
        /// </summary>
        private static string _TablesMadeIn;

        private SqliteConnection Open()
        {
            Directory.CreateDirectory(DataFolder);
            SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(DataFolder, "CALBEZA.db"));
            connection.Open();
            if (_TablesMadeIn != DataFolder)
            {
                Execute(connection, "CREATE TABLE IF NOT EXISTS Apps (App INTEGER PRIMARY KEY, Name TEXT);"
                    + "CREATE TABLE IF NOT EXISTS Settings (App INTEGER, AuxKey TEXT, Key TEXT, Value TEXT, PRIMARY KEY (App, AuxKey, Key));"
                    + "CREATE TABLE IF NOT EXISTS Events (Time TEXT, App INTEGER, Code TEXT, User TEXT, Message TEXT);");
                _TablesMadeIn = DataFolder;
            }
            return (connection);
        }

        private static object Execute(SqliteConnection connection, string sql, params object[] values)
        {
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i.ToString(), values[i]);
                }
                return (command.ExecuteScalar());
            }
        }

        private object Execute(string sql, params object[] values)
        {
            using (SqliteConnection connection = Open())
            {
                return (Execute(connection, sql, values));
            }
        }

        public Result RegisterApp(AppCode app, string name)
        {
            Execute("INSERT OR REPLACE INTO Apps (App, Name) VALUES (@p0, @p1)", (int)app, name);
            return (Result.OK);
        }

        public Result Log(AppCode app, EventCode code, string user)
        {
            return (Log(app, code, user, ""));
        }

        public Result Log(AppCode app, EventCode code, string user, string message)
        {
            Execute("INSERT INTO Events (Time, App, Code, User, Message) VALUES (@p0, @p1, @p2, @p3, @p4)",
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), (int)app, code.ToString(), user, message);
            return (Result.OK);
        }

        public string GetStringSetting(int app, string key, string auxKey, string def)
        {
            object value = Execute("SELECT Value FROM Settings WHERE App = @p0 AND AuxKey = @p1 AND Key = @p2", app, auxKey, key);
            return ((value == null) ? def : (string)value);
        }

        public int GetIntSetting(int app, string key, string auxKey, int def)
        {
            int value;
            return (int.TryParse(GetStringSetting(app, key, auxKey, ""), out value) ? value : def);
        }

        public bool GetBoolSetting(int app, string key, string auxKey, bool def)
        {
            bool value;
            return (bool.TryParse(GetStringSetting(app, key, auxKey, ""), out value) ? value : def);
        }

        /// <summary>
        /// With storeDefault true, a setting that is not stored yet is written with the default, so
        /// it shows in the Settings Manager; with false this is the four-argument read.
        /// </summary>
        public bool GetBoolSetting(int app, string key, string auxKey, bool def, bool storeDefault)
        {
            if (storeDefault && GetStringSetting(app, key, auxKey, null) == null)
            {
                SetBoolSetting(app, auxKey, key, def);
            }
            return (GetBoolSetting(app, key, auxKey, def));
        }

        public Result SetStringSetting(int app, string auxKey, string key, string value)
        {
            Execute("INSERT OR REPLACE INTO Settings (App, AuxKey, Key, Value) VALUES (@p0, @p1, @p2, @p3)", app, auxKey, key, value);
            return (Result.OK);
        }

        public Result SetIntSetting(int app, string auxKey, string key, int value)
        {
            return (SetStringSetting(app, auxKey, key, value.ToString()));
        }

        public Result SetBoolSetting(int app, string auxKey, string key, bool value)
        {
            return (SetStringSetting(app, auxKey, key, value.ToString()));
        }

        /// <summary>
        /// keyPattern is a SQL LIKE pattern: "Folder1%" removes Folder1 and Folder1PluginDll.
        /// </summary>
        public Result DeleteSetting(int app, string auxKey, string keyPattern)
        {
            Execute("DELETE FROM Settings WHERE App = @p0 AND AuxKey = @p1 AND Key LIKE @p2", app, auxKey, keyPattern);
            return (Result.OK);
        }

        /// <summary>
        /// Expands %NAME% environment variables in a configured path.
        /// </summary>
        public string DoSubstitutions(string str)
        {
            return (Environment.ExpandEnvironmentVariables(str));
        }
    }
}
