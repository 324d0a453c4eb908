/*
 * Process-wide settings and helpers shared as static state. ReadVars fills the connection settings
 * from the HKLM key KeyName and falls back to the folder of FullPath for InstallPath, so FullPath
 * must be set first. Log writes timestamped lines to the console and, once OpenLog has set the
 * file from InstallPath, appends them there under LogLock. RunInstall shows the Setup window and,
 * if UninstallMyself ran meanwhile, deletes the program's files afterwards. MoveMyImage renames
 * the file at FullPath to the first free numbered backup.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WDM
{
    public static class U
    {
        public const string KeyName = "SOFTWARE\\ExampleVendor\\WebDataMover";

        public static string FullPath;
        public static string VersionString;
        public static Version Version;

        public static string InstallPath;
        public static string WorkPath;
        public static string Url;
        public static string Username;
        public static string Password;

        public static bool DeleteOnExit = false;

        private static string LogFile = null;
        private static readonly object LogLock = new object();

        public static Version ParseVersion(string version)
        {
            return new Version(version);
        }

        public static void ReadVars()
        {
            string error;
            var regKey = OpenKey(out error);
            if (regKey != null)
            {
                InstallPath = regKey.GetValue("InstallPath") as string;
                WorkPath = regKey.GetValue("WorkPath") as string;
                Url = regKey.GetValue("Url") as string;
                Username = regKey.GetValue("Username") as string;
                Password = regKey.GetValue("Password") as string;
                regKey.Close();
            }
            // The fallback also applies when the key could not be opened at all.
            if (string.IsNullOrEmpty(InstallPath)) InstallPath = Path.GetDirectoryName(FullPath);
        }

        public static RegistryKey OpenKey(out string error)
        {
            error = null;
            try
            {
                // The key is opened read-only; when it is absent, the method returns null and sets
                // error to "not found".
                var regKey = Registry.LocalMachine.OpenSubKey(KeyName, false);
                if (regKey == null) error = "not found";
                return regKey;
            }
            catch (Exception x)
            {
                error = x.Message;
                return null;
            }
        }

        public static RegistryKey CreateKey(out string error)
        {
            error = null;
            try
            {
                return Registry.LocalMachine.CreateSubKey(KeyName);
            }
            catch (Exception x)
            {
                error = x.Message;
                return null;
            }
        }

        public static void OpenLog()
        {
            // OpenLog must run after InstallPath is final; until then Log writes only to the
            // console.
            lock (LogLock) LogFile = Path.Combine(InstallPath, "WebDataMover.log");
        }

        public static void Log(string text)
        {
            Log(text, null);
        }

        public static void Log(string text, Exception x)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text;
            if (x != null) line += " " + x.Message;
            Console.WriteLine(line);
            lock (LogLock)
            {
                try
                {
                    // Any failure to append, such as a missing folder, is swallowed, so this step
                    // never throws out of Log.
                    if (LogFile != null) File.AppendAllText(LogFile, line + "\r\n");
                }
                catch { }
            }
        }

        public static void AppLog(Exception x)
        {
            try
            {
                // A failed event log write is ignored, and the exception still reaches Log below.
                EventLog.WriteEntry(Service.Name, x.ToString(), EventLogEntryType.Error);
            }
            catch { }
            Log("Error:", x);
        }

        public static void RunInstall()
        {
            Application.EnableVisualStyles();
            Application.Run(new Setup());
            // DeleteOnExit is set only by UninstallMyself.
            if (!DeleteOnExit) return;
            // remove what the install left in the install path
            foreach (string filename in new string[] { "WebDataMover.exe", "WebDataMover.0??", "WebDataMover.log" })
            {
                try
                {
                    // The pattern "WebDataMover.0??" matches the numbered backups from
                    // MoveMyImage, such as WebDataMover.000. Each pattern has its own try, so one
                    // failure does not stop the rest.
                    foreach (string file in Directory.GetFiles(InstallPath, filename)) File.Delete(file);
                }
                catch { }
            }
        }

        public static ServiceController OpenService()
        {
            return new ServiceController(Service.Name);
        }

        public static bool PathEqual(string a, string b)
        {
            // Full paths are compared ignoring case, so a relative and an absolute form of the
            // same folder count as equal.
            return string.Compare(Path.GetFullPath(a), Path.GetFullPath(b), true) == 0;
        }

        public static string MoveMyImage()
        {
            for (int i = 0; ; i++)
            {
                // With FullPath ".../WebDataMover.exe", i = 0 gives ".../WebDataMover.000"; if
                // that exists, the loop tries .001, .002 and so on.
                string backup = Path.ChangeExtension(FullPath, i.ToString("000"));
                if (File.Exists(backup)) continue;
                File.Move(FullPath, backup);
                return backup;
            }
        }

        public static void UninstallMyself()
        {
            // The service is uninstalled first through the installers in the image at InstallPath.
            // Then both keys are deleted, and the false argument ignores keys that are missing.
            new AssemblyInstaller(Path.Combine(InstallPath, "WebDataMover.exe"), null).Uninstall(new Hashtable());
            Registry.LocalMachine.DeleteSubKeyTree(KeyName, false);
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\WebDataMover", false);
            DeleteOnExit = true;
        }
    }
}
